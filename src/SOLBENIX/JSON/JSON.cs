using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SOLBENIX.JSON
{
  /// <summary>
  /// Parses JSON text into JSONVal trees for ObjectParser. Any value may stand at the top level.
  /// Every JSONVal records the zero-based line, character and offset where it began.
  /// </summary>
  public static class JSON
  {
    const string TrailingText = "Illegal character found after the end of the value.";

    public static Result<JSONVal> Parse(string input) {
      var state = new JSONParseState(input);
      SkipWhitespace(ref state);
      if (state.End()) {
        return Result<JSONVal>.Err(new JSONError(state.Error(JSONError.EmptyString), "JSON-2"));
      }

      JSONVal val;
      JSONError err = ParseValue(ref state, out val);
      if (err == null) {
        SkipWhitespace(ref state);
        if (state.NotEnd()) {
          err = IllegalCharacter(state, TrailingText);
        }
      }
      return err == null ? Result<JSONVal>.Val(val) : Result<JSONVal>.Err(err);
    }

    /// <summary>
    /// Adds the position to a message. lineNum and charNum are shown one-based, offset as the
    /// zero-based index. With the input at hand, the text from offset on is quoted.
    /// </summary>
    public static string ParseError(string message, string input, int lineNum, int charNum, int offset) {
      string error = message + " Line " + (lineNum + 1) + ", character " + (charNum + 1) + " (offset " + offset + ")";
      if (offset < input.Length) {
        error += " at: " + input.Substring(offset, Math.Min(20, input.Length - offset));
      }
      return error;
    }

    // Private methods. The Parse* methods return null on success and leave the state after what
    // they read.

    static JSONError EndOfInput(JSONParseState state, string message) {
      return new JSONError(state.Error(message), "JSON-3");
    }

    static JSONError IllegalCharacter(JSONParseState state, string message) {
      return new JSONError(state.Error(message), "JSON-4");
    }

    static JSONError BadNumber(JSONParseState state, string message) {
      return new JSONError(state.Error(message), "JSON-5");
    }

    static void SkipWhitespace(ref JSONParseState state) {
      while (state.NotEnd() && (state.IsChar(' ') || state.IsChar('\t') || state.IsChar('\n') || state.IsChar('\r'))) {
        state.Next();
      }
    }

    static void Skip(ref JSONParseState state, int count) {
      for (int i = 0; i < count; i++) {
        state.Next();
      }
    }

    /// <summary>
    /// Reads one value, after any whitespace, and stamps it with the position of its first
    /// character.
    /// </summary>
    static JSONError ParseValue(ref JSONParseState state, out JSONVal val) {
      val = default(JSONVal);
      SkipWhitespace(ref state);
      if (state.End()) {
        return EndOfInput(state, JSONError.EndExpectValue);
      }

      int lineNum = state.lineNum, charNum = state.charNum, offset = state.offset;
      JSONError err = null;
      char c = state.c;
      if (c == '{') {
        Dictionary<string, JSONVal> obj;
        err = ParseObject(ref state, out obj);
        val = new JSONVal(obj);
      } else if (c == '[') {
        List<JSONVal> array;
        err = ParseArray(ref state, out array);
        val = new JSONVal(array);
      } else if (c == '"') {
        string str;
        err = ParseString(ref state, out str);
        val = new JSONVal(str);
      } else if (c == '-' || (c >= '0' && c <= '9')) {
        err = ParseNumber(ref state, out val);
      } else if (state.IsString("true")) {
        Skip(ref state, 4);
        val = new JSONVal(true);
      } else if (state.IsString("false")) {
        Skip(ref state, 5);
        val = new JSONVal(false);
      } else if (state.IsString("null")) {
        // The only null form ObjectParser knows, and the one it saves.
        Skip(ref state, 4);
        val = new JSONVal(null, JSONType.obj);
      } else {
        err = IllegalCharacter(state, JSONError.IllegalCharacterExpectValue);
      }

      val.lineNum = lineNum;
      val.charNum = charNum;
      val.offset = offset;
      return err;
    }

    static JSONError ParseObject(ref JSONParseState state, out Dictionary<string, JSONVal> obj) {
      obj = new Dictionary<string, JSONVal>();
      state.Next();
      SkipWhitespace(ref state);
      if (state.End()) {
        return EndOfInput(state, JSONError.EndInObject);
      }
      if (state.IsChar('}')) {
        state.Next();
        return null;
      }

      while (true) {
        SkipWhitespace(ref state);
        if (state.End()) {
          return EndOfInput(state, JSONError.EndExpectKey);
        }
        if (!state.IsChar('"')) {
          return IllegalCharacter(state, JSONError.IllegalCharacterExpectKey);
        }
        string key;
        JSONError err = ParseString(ref state, out key);
        if (err != null) return err;

        SkipWhitespace(ref state);
        if (state.End()) {
          return EndOfInput(state, JSONError.EndExpectColon);
        }
        if (!state.IsChar(':')) {
          return IllegalCharacter(state, JSONError.IllegalCharacterExpectColon);
        }
        state.Next();

        JSONVal val;
        err = ParseValue(ref state, out val);
        if (err != null) return err;
        // A repeated key keeps the last value.
        obj[key] = val;

        SkipWhitespace(ref state);
        if (state.End()) {
          return EndOfInput(state, JSONError.EndInObject);
        }
        if (state.IsChar('}')) {
          state.Next();
          return null;
        }
        if (!state.IsChar(',')) {
          return IllegalCharacter(state, JSONError.IllegalCharacterInObject);
        }
        state.Next();
      }
    }

    static JSONError ParseArray(ref JSONParseState state, out List<JSONVal> array) {
      array = new List<JSONVal>();
      state.Next();
      SkipWhitespace(ref state);
      if (state.End()) {
        return EndOfInput(state, JSONError.EndInArray);
      }
      if (state.IsChar(']')) {
        state.Next();
        return null;
      }

      while (true) {
        JSONVal val;
        JSONError err = ParseValue(ref state, out val);
        if (err != null) return err;
        array.Add(val);

        SkipWhitespace(ref state);
        if (state.End()) {
          return EndOfInput(state, JSONError.EndInArray);
        }
        if (state.IsChar(']')) {
          state.Next();
          return null;
        }
        if (!state.IsChar(',')) {
          return IllegalCharacter(state, JSONError.IllegalCharacterInArray);
        }
        state.Next();
      }
    }

    /// <summary>
    /// Reads a quoted string and decodes the escapes JSONVal writes. An unknown escape, or \u
    /// without four hex digits, keeps the escaped character as it is.
    /// </summary>
    static JSONError ParseString(ref JSONParseState state, out string str) {
      str = null;
      var sb = new StringBuilder();
      state.Next();
      while (true) {
        if (state.End()) {
          return EndOfInput(state, JSONError.EndInString);
        }
        char c = state.c;
        state.Next();
        if (c == '"') {
          str = sb.ToString();
          return null;
        }
        if (c != '\\') {
          sb.Append(c);
          continue;
        }

        if (state.End()) {
          return EndOfInput(state, JSONError.EndInString);
        }
        c = state.c;
        state.Next();
        switch (c) {
          case 'b': sb.Append('\b'); break;
          case 'f': sb.Append('\f'); break;
          case 'n': sb.Append('\n'); break;
          case 'r': sb.Append('\r'); break;
          case 't': sb.Append('\t'); break;
          case 'u': {
            int code;
            if (state.offset + 4 <= state.input.Length &&
                int.TryParse(state.input.Substring(state.offset, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
              sb.Append((char)code);
              Skip(ref state, 4);
            } else {
              sb.Append(c);
            }
          } break;
          default: sb.Append(c); break;
        }
      }
    }

    /// <summary>
    /// An optional minus, a digit, then digits with at most one decimal point and one exponent,
    /// whose sign may follow the e. Without point or exponent the value is an intNum (a long),
    /// else a floatNum (a double); both are read culture-invariant. An integer too large for a
    /// long becomes a floatNum.
    /// </summary>
    static JSONError ParseNumber(ref JSONParseState state, out JSONVal val) {
      val = default(JSONVal);
      int start = state.offset;
      if (state.IsChar('-')) {
        state.Next();
      }
      if (state.End() || state.c < '0' || state.c > '9') {
        return BadNumber(state, JSONError.NumberBeginsWithNonDigit);
      }

      bool point = false, exponent = false;
      while (state.NotEnd()) {
        char c = state.c;
        if (c == '.') {
          if (exponent) return BadNumber(state, JSONError.NumberHasDecimalPointInExp);
          if (point) return BadNumber(state, JSONError.NumberHasTwoDecimalPoints);
          point = true;
        } else if (c == 'e' || c == 'E') {
          if (exponent) return BadNumber(state, JSONError.NumberHasTwoExponents);
          exponent = true;
        } else if (c == '+') {
          if (!state.IsAfterChar('e') && !state.IsAfterChar('E')) return BadNumber(state, JSONError.NumberHasIllegalPlus);
        } else if (c == '-') {
          if (!state.IsAfterChar('e') && !state.IsAfterChar('E')) return BadNumber(state, JSONError.NumberHasIllegalMinus);
        } else if (c < '0' || c > '9') {
          break;
        }
        state.Next();
      }

      string text = state.input.Substring(start, state.offset - start);
      long intNum;
      double floatNum;
      if (!point && !exponent && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out intNum)) {
        val = new JSONVal(intNum);
      } else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatNum)) {
        val = new JSONVal(floatNum);
      } else if (state.End()) {
        // An exponent without digits, e.g. "1e" or "1e+".
        return EndOfInput(state, JSONError.EndExpectValue);
      } else {
        return IllegalCharacter(state, JSONError.IllegalCharacterExpectValue);
      }
      return null;
    }
  }
}

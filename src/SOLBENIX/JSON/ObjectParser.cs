/*
 * Converts between .NET objects and a tree of JSONVal nodes, and writes that tree as JSON text.
 * Saving walks an object recursively through SaveValue, choosing a JSON kind by runtime type and
 * falling back to reflected instance fields; Serialize then turns the tree into compact text.
 * Loading takes text that JSON.Parse turns into a JSONVal, or a ready JSONVal, and LoadValue walks
 * it against the requested type. LoadValue hands arrays, lists, dictionaries, plain objects and
 * Unity vectors to the Load helpers. Failures travel back as Result errors carrying a code and,
 * where possible, the node's line and character position, while exceptions are caught at the
 * public Load entry points.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;

namespace SOLBENIX.JSON
{
  /// <summary>
  /// Error type for JSON problems; the static strings are message texts it can carry, and
  /// JSONVal.GetType raises it with code "JSON-1".
  /// </summary>
  public class JSONError : Error {
    public JSONError(string message, string code) : base(message, code) {}

    public static string EndInObject = "End of string reached while inside an object.";
    public static string EndInString = "End of string reached while inside a string.";
    public static string EndInArray = "End of string reached while inside an array.";
    public static string EndExpectKey = "End of string reached while expecting a string key.";
    public static string EndExpectValue = "End of string reached while expecting a value.";
    public static string EndExpectColon = "End of string reached while expecting a colon.";
    public static string EmptyString = "String contains nothing but whitespace.";
    public static string IllegalCharacterExpectKey = "Illegal character found where a string key was expected.";
    public static string IllegalCharacterExpectValue = "Illegal character found where a value was expected.";
    public static string IllegalCharacterExpectObject = "Illegal character found where an object was expected.";
    public static string IllegalCharacterExpectColon = "Illegal character found where a colon was expected.";
    public static string IllegalCharacterInArray = "Illegal character found where a comma or close bracket was expected.";
    public static string IllegalCharacterInObject = "Illegal character found where a comma or close brace was expected.";
    public static string NumberBeginsWithNonDigit = "Number must begin with a digit.";
    public static string NumberHasTwoDecimalPoints = "Number has two decimal points.";
    public static string NumberHasDecimalPointInExp = "Number has a decimal point in the exponent.";
    public static string NumberHasTwoExponents = "Number has two exponents.";
    public static string NumberHasIllegalPlus = "Number can only have a plus at the start of the exponent.";
    public static string NumberHasIllegalMinus = "Number can only have a minus at the start of the number or the start of the exponent.";
  }

  /// <summary>
  /// Cursor over the input text that tracks the absolute offset plus a zero-based line and
  /// character position for error messages. Being a struct, its mutating methods change only the
  /// variable they are called on, so a copy passed by value does not move the caller's position.
  /// </summary>
  struct JSONParseState {
    public string input;
    public int offset;
    public int lineNum;
    public int charNum;

    public JSONParseState(string input) {
      this.input = input;
      this.offset = 0;
      this.lineNum = 0;
      this.charNum = 0;
    }

    /// <summary>
    /// Indexes without a bounds check, as IsChar does, so callers must test NotEnd first or get an
    /// IndexOutOfRangeException at the end of input.
    /// </summary>
    public char c {
      get { return input[offset]; }
    }

    public bool IsChar(char ch) {
      return input[offset] == ch;
    }

    /// <summary>
    /// Looks one character back; false at offset 0, where there is nothing before the cursor.
    /// </summary>
    public bool IsAfterChar(char ch) {
      return offset > 0 && input[offset-1] == ch;
    }

    public bool IsString(string str) {
      return String.Compare(input, offset, str, 0, str.Length) == 0;
    }

    public bool End() {
      return offset >= input.Length;
    }

    public bool NotEnd() {
      return offset < input.Length;
    }

    public void Next() {
      if (IsChar('\r') || (IsChar('\n') && !IsAfterChar('\r'))) {
        lineNum++;
        charNum = 0;
      } else {
        charNum++;
      }
      offset++;
    }

    /// <summary>
    /// Builds a message string, not an exception, from the current position through
    /// JSON.ParseError.
    /// </summary>
    public string Error(string message) {
      return JSON.ParseError(message, input, lineNum, charNum, offset);
    }
  }

  /// <summary>
  /// Node of a JSON tree; type says how val must be cast (long, double, bool, string,
  /// List&lt;JSONVal&gt; or Dictionary&lt;string, JSONVal&gt;). JSON null is a node of kind obj
  /// whose val is null.
  /// </summary>
  public struct JSONVal {
    public JSONType type;
    public object val;
    /// <summary>
    /// Source position of the value for error messages; every constructor here leaves them at zero,
    /// and LoadValue passes them to JSON.ParseError.
    /// </summary>
    public int lineNum;
    public int charNum;
    public int offset;

    /// <summary>
    /// General constructor; SaveValue uses it with a null val and JSONType.obj to make a JSON null
    /// node.
    /// </summary>
    public JSONVal(object val, JSONType type) {
      this.type = type;
      this.val = val;
      this.lineNum = this.charNum = this.offset = 0;
    }

    public JSONVal(long val) {
      this.type = JSONType.intNum;
      this.val = val;
      this.lineNum = this.charNum = this.offset = 0;
    }

    public JSONVal(double val) {
      this.type = JSONType.floatNum;
      this.val = val;
      this.lineNum = this.charNum = this.offset = 0;
    }

    public JSONVal(bool val) {
      this.type = JSONType.boolean;
      this.val = val;
      this.lineNum = this.charNum = this.offset = 0;
    }

    public JSONVal(string val) {
      this.type = JSONType.str;
      this.val = val;
      this.lineNum = this.charNum = this.offset = 0;
    }

    public JSONVal(List<JSONVal> val) {
      this.type = JSONType.array;
      this.val = val;
      this.lineNum = this.charNum = this.offset = 0;
    }

    public JSONVal(Dictionary<string, JSONVal> val) {
      this.type = JSONType.obj;
      this.val = val;
      this.lineNum = this.charNum = this.offset = 0;
    }

    /// <summary>
    /// Returns val cast to T when the stored kind matches, otherwise an error with code "JSON-1";
    /// the cast can still throw if T does not fit what that kind stores.
    /// </summary>
    Result<T> GetType<T>(JSONType type) {
      if (this.type == type) return Result<T>.Val((T)val);
      return Result<T>.Err(new JSONError("Value is not of type " + type.ToString(), "JSON-1"));
    }

    public Result<string> GetString() {
      return GetType<string>(JSONType.str);
    }

    public Result<Dictionary<string, JSONVal>> GetObj() {
      return GetType<Dictionary<string, JSONVal>>(JSONType.obj);
    }

    /// <summary>
    /// Writes compact JSON with no whitespace, recursing into arrays and objects.
    /// </summary>
    public string Serialize(int depth) {
      switch (type) {
        case JSONType.intNum: {
          // Numbers are written in the invariant culture, so the decimal mark is always '.'.
          return ((long)val).ToString(System.Globalization.CultureInfo.InvariantCulture);
        } break;
        case JSONType.floatNum: {
          return ((double)val).ToString(System.Globalization.CultureInfo.InvariantCulture);
        } break;
        case JSONType.boolean: {
          return (bool)val ? "true" : "false";
        } break;
        case JSONType.str: {
          // A null string, array or object is written as null, which is how SaveValue's null nodes
          // reach the text.
          if (val == null)
            return "null";
          return "\"" + CleanForJSON((string)val) + "\"";
        } break;
        case JSONType.array: {
          if (val == null)
            return "null";

          var sb = new System.Text.StringBuilder("[");
          foreach (JSONVal jv in (List<JSONVal>)val) {
            // A length above 1 means something already follows the opening bracket, so commas go
            // only between elements: two items give "[1,2]".
            if (sb.Length > 1) sb.Append(',');
            sb.Append(jv.Serialize(depth+1));
          }
          return sb.Append("]").ToString();
        } break;
        case JSONType.obj: {
          if (val == null)
            return "null";

          var sb = new System.Text.StringBuilder("{");
          foreach (var pair in (Dictionary<string, JSONVal>)val) {
            if (sb.Length > 1) sb.Append(',');
            // Keys are escaped like string values, and entries appear in the dictionary's
            // enumeration order.
            sb.Append("\"" + CleanForJSON(pair.Key) + "\":" + pair.Value.Serialize(depth+1));
          }
          return sb.Append("}").ToString();
        } break;
      }
      // Reached only when type holds a value outside the handled cases.
      return "JSONVal of Unknown Type";
    }

    public override string ToString() {
      return Serialize(0);
    }

    static string CleanForJSON(string s) {
      if (s==null || s.Length==0) return "";

      char        c='\0';
      int         i;
      int         len=s.Length;
      // The capacity allows for a few escapes; the builder grows if more are needed.
      var sb = new System.Text.StringBuilder(len+4);
      for (i=0; i<len; i+=1) {
          c = s[i];
          switch (c) {
    	case '\\':
    	case '"':
    		sb.Append('\\');
    		sb.Append(c);
    		break;
    	case '/':
    		sb.Append('\\');
    		sb.Append(c);
    		break;
    	case '\b':
    		sb.Append("\\b");
    		break;
    	case '\t':
    		sb.Append("\\t");
    		break;
    	case '\n':
    		sb.Append("\\n");
    		break;
    	case '\f':
    		sb.Append("\\f");
    		break;
    	case '\r':
    		sb.Append("\\r");
    		break;
    	default:
    		if (c < ' ') {
    			String t = "000" + ((int)c).ToString("X");
    			sb.Append("\\u" + t.Substring(t.Length - 4));
    		} else {
    			sb.Append(c);
    		}
    		break;
      }
      }
      return sb.ToString();
    }
  }

  public static class ObjectParser
  {
    /// <summary>
    /// Serializes obj to JSON text. skip is compared with each field's declared name, before
    /// JsonName renaming, and is passed down so it drops matching fields at every nesting level.
    /// </summary>
    public static string Save(object obj, string skip = "") {
      JSONVal jsonVal = SaveValue(obj, skip);
      return jsonVal.ToString();
    }

    /// <summary>
    /// Parses the text, then converts the resulting tree to ObjectType, passing the text along so
    /// conversion errors can point into it. Exceptions escaping this path become an error with code
    /// "OP-0".
    /// </summary>
    public static Result<ObjectType> Load<ObjectType>(string input) {
      try {
        return JSON.Parse(input).Match<Result<ObjectType>>(
          val => Load<ObjectType>(val, input),
          err => Result<ObjectType>.Err(err)
        );
      } catch (Exception e) {
        return Result<ObjectType>.Err(new ObjectParserError(e.Message + "\n" + e.StackTrace, "OP-0"));
      }
    }

    /// <summary>
    /// Converts an already parsed tree; json is used only to locate error messages. Exceptions
    /// thrown during conversion, such as OverflowException from the checked casts or a failure in
    /// Enum.Parse, DateTime.Parse or Activator.CreateInstance, come back as an "OP-1" error instead
    /// of propagating.
    /// </summary>
    public static Result<ObjectType> Load<ObjectType>(JSONVal input, string json = "") {
      try {
        return LoadValue(typeof(ObjectType), input, json).Match<Result<ObjectType>>(
          val => Result<ObjectType>.Val((ObjectType)val),
          err => Result<ObjectType>.Err(err)
        );
      } catch (Exception e) {
        return Result<ObjectType>.Err(new ObjectParserError(e.Message + "\n" + e.StackTrace, "OP-1"));
      }
    }

    // Private methods:

    static JSONVal SaveValue(object obj, string skip) {
      // Turns one value into a JSONVal, recursing through collections and fields; a null value
      // becomes a JSON null node.
      if (obj == null) {
        return new JSONVal(null, JSONType.obj);
      }

      Type objType = obj.GetType();
      if (obj == null) {
        return new JSONVal(null, JSONType.obj);
      } else if (objType.IsEnum) {
        return new JSONVal(obj.ToString());
      } else if (objType == typeof(byte)) {
        return new JSONVal((long)(byte)obj);
      } else if (objType == typeof(sbyte)) {
        return new JSONVal((long)(sbyte)obj);
      } else if (objType == typeof(short)) {
        return new JSONVal((long)(short)obj);
      } else if (objType == typeof(ushort)) {
        return new JSONVal((long)(ushort)obj);
      } else if (objType == typeof(int)) {
        return new JSONVal((long)(int)obj);
      } else if (objType == typeof(uint)) {
        return new JSONVal((long)(uint)obj);
      } else if (objType == typeof(long)) {
        return new JSONVal((long)obj);
      } else if (objType == typeof(ulong)) {
        return new JSONVal((long)(ulong)obj);
      } else if (objType == typeof(char)) {
        // A char is written as its numeric code, e.g. 'A' as 65, and LoadValue reads it back from
        // an integer node.
        return new JSONVal((long)(char)obj);
      } else if (objType == typeof(float)) {
        // float widens to double exactly, so the text shows the double's digits: 0.1f is written
        // with more digits than 0.1.
        return new JSONVal((double)(float)obj);
      } else if (objType == typeof(double)) {
        return new JSONVal((double)obj);
      } else if (objType == typeof(bool)) {
        return new JSONVal((bool)obj);
      } else if (objType == typeof(string)) {
        return new JSONVal((string)obj);
      } else if (objType == typeof(Uri)) {
        return new JSONVal(((Uri)obj).ToString());
      } else if (objType == typeof(DateTime)) {
        // Written to whole seconds with a K suffix for the zone: "Z" for UTC, an offset such as
        // +02:00 for local time, nothing for unspecified kind. Fractional seconds are dropped.
        return new JSONVal(((DateTime)obj).ToString("yyyy-MM-dd'T'HH':'mm':'ssK"));
      } else if (objType.GetInterface("IDictionary`2") != null && objType.GetGenericArguments()[0] == typeof(string)) {
        var idict = (System.Collections.IDictionary)obj;

        var dict = new Dictionary<string, JSONVal>();
        // Keys are read as strings through the non-generic IDictionary interface, and each value
        // is saved recursively.
        foreach (string key in idict.Keys) {
          dict[key] = SaveValue(idict[key], skip);
        }
        return new JSONVal(dict);
      } else if (objType.GetInterface("IEnumerable") != null) {
        var array = new List<JSONVal>();
        foreach (object val in (System.Collections.IEnumerable)obj) {
          array.Add(SaveValue(val, skip));
        }
        return new JSONVal(array);
      } else {
        // Every other type is written as an object of all its instance fields, public and private,
        // each saved recursively.
        FieldInfo[] fields = objType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        var dict = new Dictionary<string, JSONVal>();

        foreach (FieldInfo field in fields) {
          string fieldName = field.Name;
          if (fieldName == skip) continue;

          var jsonNameAttr = field.GetCustomAttributes(true).SingleOrDefault(attr => attr is JsonNameAttribute) as JsonNameAttribute;
          fieldName = jsonNameAttr == null ? field.Name : jsonNameAttr.Name;
          // A single leading underscore is stripped, so "_name" is saved as "name". LoadObject
          // strips it the same way.
          if (fieldName[0] == '_') {
            fieldName = fieldName.Substring(1);
          }

          // If two fields end up with the same name, for example "_id" and "id", the later one
          // overwrites the earlier in the output.
          dict[fieldName] = SaveValue(field.GetValue(obj), skip);
        }
        return new JSONVal(dict);
      }
    }

    /// <summary>
    /// Converts one node to the requested type, choosing first by the node's JSON kind and then by
    /// the target type; a Nullable&lt;T&gt; target is accepted wherever T is. A mismatch between
    /// kind and type returns an error carrying the node's position.
    /// </summary>
    static Result<object> LoadValue(Type type, JSONVal source, string input) {
      if (source.type == JSONType.intNum) {
        if (type == typeof(byte) || type == typeof(byte?)) {
          // The narrowing casts are checked, so for example 300 loaded into a byte is an error. Only
          // ulong stays unchecked, as SaveValue writes one above long.MaxValue as a negative number.
          return Result<object>.Val(checked((byte)(long)source.val));
        } else if (type == typeof(sbyte) || type == typeof(sbyte?)) {
          return Result<object>.Val(checked((sbyte)(long)source.val));
        } else if (type == typeof(short) || type == typeof(short?)) {
          return Result<object>.Val(checked((short)(long)source.val));
        } else if (type == typeof(ushort) || type == typeof(ushort?)) {
          return Result<object>.Val(checked((ushort)(long)source.val));
        } else if (type == typeof(int) || type == typeof(int?)) {
          return Result<object>.Val(checked((int)(long)source.val));
        } else if (type == typeof(uint) || type == typeof(uint?)) {
          return Result<object>.Val(checked((uint)(long)source.val));
        } else if (type == typeof(long) || type == typeof(long?)) {
          return Result<object>.Val((long)source.val);
        } else if (type == typeof(ulong) || type == typeof(ulong?)) {
          return Result<object>.Val((ulong)(long)source.val);
        } else if (type == typeof(char) || type == typeof(char?)) {
          return Result<object>.Val(checked((char)(long)source.val));
        } else if (type == typeof(float) || type == typeof(float?)) {
          // Integer nodes also load into float and double targets; large values round to the
          // nearest representable number.
          return Result<object>.Val((float)(long)source.val);
        } else if (type == typeof(double) || type == typeof(double?)) {
          return Result<object>.Val((double)(long)source.val);
        } else {
          return Result<object>.Err(new ObjectParserError(
            JSON.ParseError(ObjectParserError.NotNumericType, input, source.lineNum, source.charNum, source.offset), "OP-2"
          ));
        }
      } else if (source.type == JSONType.floatNum) {
        // A floatNum node loads only into float or double; aimed at an int field it gives an
        // "OP-3" error, not a truncated value.
        if (type == typeof(float) || type == typeof(float?)) {
          return Result<object>.Val((float)(double)source.val);
        } else if (type == typeof(double) || type == typeof(double?)) {
          return Result<object>.Val((double)source.val);
        } else {
          return Result<object>.Err(new ObjectParserError(
            JSON.ParseError(ObjectParserError.NotFloatType, input, source.lineNum, source.charNum, source.offset), "OP-3"
          ));
        }
      } else if (source.type == JSONType.boolean) {
        if (type == typeof(bool) || type == typeof(bool?)) {
          return Result<object>.Val((bool)source.val);
        } else {
          return Result<object>.Err(new ObjectParserError(
            JSON.ParseError(ObjectParserError.NotBooleanType, input, source.lineNum, source.charNum, source.offset), "OP-4"
          ));
        }
      } else if (source.type == JSONType.str) {
        if ((Nullable.GetUnderlyingType(type) ?? type).IsEnum) {
          // Enum.Parse matches names and also accepts numeric strings and comma-separated flag
          // names; an unknown name throws, which Load reports as "OP-1".
          return Result<object>.Val(Enum.Parse(Nullable.GetUnderlyingType(type) ?? type, (string)source.val));
        } else if (type == typeof(string)) {
          return Result<object>.Val((string)source.val);
        } else if (type == typeof(Uri)) {
          string str = (string)source.val;
          // A protocol-relative address like "//host/path" gets an https: scheme so it becomes
          // absolute; other text is escaped and may stay relative.
          if (str.StartsWith("//")) {
            str = "https:" + str;
          }
          return Result<object>.Val(new Uri(Uri.EscapeUriString(str), UriKind.RelativeOrAbsolute));
        } else if (type == typeof(DateTime) || type == typeof(DateTime?)) {
          // A null provider means the current culture; AdjustToUniversal converts to UTC, so text
          // ending in +02:00 loads as the UTC time two hours earlier.
          return Result<object>.Val(DateTime.Parse((string)source.val, null, System.Globalization.DateTimeStyles.AdjustToUniversal));
        } else {
          return Result<object>.Err(new ObjectParserError(
            JSON.ParseError(ObjectParserError.NotStringType, input, source.lineNum, source.charNum, source.offset), "OP-5"
          ));
        }
      } else if (source.type == JSONType.array) {
        // Targets are tried in order: arrays, generic lists, non-generic lists, then Unity vectors
        // and quaternions written as [x, y, ...].
        if (type.IsArray) {
          return LoadArray(type, (List<JSONVal>)source.val, input);
        } else if (type.GetInterface("IList`1") != null) {
          return LoadGenericList(type, (List<JSONVal>)source.val, input);
        } else if (type.GetInterface("IList") != null) {
          return LoadList(type, (List<JSONVal>)source.val, input);
        } else if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Quaternion)) {
          return LoadUnityObject(type, source, input);
        } else {
          return Result<object>.Err(new ObjectParserError(
            JSON.ParseError(ObjectParserError.NotListType, input, source.lineNum, source.charNum, source.offset), "OP-6"
          ));
        }
      } else if (source.type == JSONType.obj) {
        // JSON null arrives as an obj node with a null val. It loads as null into Nullable<T>,
        // strings and other reference types, while a non-nullable value type such as int gives an
        // "OP-7" error.
        if (source.val == null) {
          if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
            return Result<object>.Val(null);
          } else if (type == typeof(string)) {
            return Result<object>.Val(null);
          } else if (type.IsValueType) {
            return Result<object>.Err(new ObjectParserError(
              JSON.ParseError(ObjectParserError.NullValueType, input, source.lineNum, source.charNum, source.offset), "OP-7"
            ));
          } else {
            return Result<object>.Val(null);
          }
        }

        // Any type implementing IDictionary<,> is filled by LoadDictionary; everything else,
        // including classes, structs and Unity vectors written as objects, goes to LoadObject.
        if (type.GetInterface("IDictionary`2") != null) {
          return LoadDictionary(type, (Dictionary<string, JSONVal>)source.val, input);
        } else {
          return LoadObject(type, source, input);
        }
      } else {
        // Reached only for a node kind outside the handled ones; the error carries no message.
        return Result<object>.Err(new ObjectParserError("", "OP-8"));
      }
    }

    /// <summary>
    /// Builds an array of exactly source.Count elements, loading each in order with the array's
    /// element type. The first failing element's error is returned and the partial array is
    /// dropped.
    /// </summary>
    static Result<object> LoadArray(Type listType, List<JSONVal> source, string input) {
      Type elementType = listType.GetElementType();
      Array arr = Array.CreateInstance(elementType, source.Count);
      for (int i=0; i<source.Count; ++i) {
        var result = LoadValue(elementType, source[i], input);
        if (result.HasError()) {
          return result;
        }
        result.MatchVal(val => arr.SetValue(val, i));
      }
      return Result<object>.Val(arr);
    }

    /// <summary>
    /// Creates listType with its parameterless constructor and fills it through its public Add
    /// method by reflection. The element type is the type's first generic argument, so
    /// List&lt;int&gt; loads each node as int.
    /// </summary>
    static Result<object> LoadGenericList(Type listType, List<JSONVal> source, string input) {
      Type elementType = listType.GetGenericArguments()[0];
      object list = Activator.CreateInstance(listType);
      MethodInfo addMethod = listType.GetMethod("Add");

      foreach (var obj in source) {
        var result = LoadValue(elementType, obj, input);
        if (result.HasError()) {
          return result;
        }
        result.MatchVal(val => addMethod.Invoke(list, new object[]{val}));
      }
      return Result<object>.Val(list);
    }

    /// <summary>
    /// Fills a non-generic IList, loading each element with object as the target type because no
    /// element type is known.
    /// </summary>
    static Result<object> LoadList(Type listType, List<JSONVal> source, string input) {
      var list = (System.Collections.IList)Activator.CreateInstance(listType);

      foreach (var obj in source) {
        var result = LoadValue(typeof(object), obj, input);
        if (result.HasError()) {
          return result;
        }
        result.MatchVal(val => list.Add(val));
      }
      return Result<object>.Val(list);
    }

    /// <summary>
    /// Values load with the dictionary's second generic argument, and keys are the JSON keys
    /// unchanged. Add sees no duplicate keys, since the source is already a Dictionary.
    /// </summary>
    static Result<object> LoadDictionary(Type dictType, Dictionary<string, JSONVal> source, string input) {
      Type elementType = dictType.GetGenericArguments()[1];
      object dict = Activator.CreateInstance(dictType);
      MethodInfo addMethod = dictType.GetMethod("Add");

      foreach (var element in source) {
        var result = LoadValue(elementType, element.Value, input);
        if (result.HasError()) {
          return result;
        }
        result.MatchVal(val => {
          addMethod.Invoke(dict, new object[]{element.Key, val});
        });
      }
      return Result<object>.Val(dict);
    }

    /// <summary>
    /// Creates an instance and sets each field whose JSON name matches a key, naming fields the
    /// same way SaveValue does: the JsonName attribute if present, with one leading underscore
    /// removed.
    /// </summary>
    static Result<object> LoadObject(Type fieldType, JSONVal source, string input) {
      var jsonObject = (Dictionary<string, JSONVal>)source.val;
      var obj = CreateInstance(fieldType);
      // ToDictionary throws if two fields map to the same name, and Load reports that as "OP-1".
      var fieldMap = obj.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
        .ToDictionary(
          field => {
            var jsonNameAttr = field.GetCustomAttributes(true).SingleOrDefault(attr => attr is JsonNameAttribute) as JsonNameAttribute;
            string name = jsonNameAttr == null ? field.Name : jsonNameAttr.Name;
            return name[0] == '_' ? name.Substring(1) : name;
          },
          field => field
        );

      foreach (var element in jsonObject) {
        FieldInfo field;
        // Unknown keys are ignored, and fields missing from the JSON keep whatever the constructor
        // gave them.
        if (!fieldMap.TryGetValue(element.Key, out field)) {
          continue;
        }

        var result = LoadValue(field.FieldType, element.Value, input);
        if (result.HasError()) {
          return result;
        }
        // For structs, obj is a boxed value, so SetValue changes that box, and the returned box
        // carries the loaded fields.
        result.MatchVal(val => field.SetValue(obj, val));
      }

      return Result<object>.Val(obj);
    }

    /// <summary>
    /// Loads a JSON array such as [1, 2.5, 3] as float[] through LoadArray, so integer and float
    /// nodes are both accepted. It then checks the element count and builds the Unity type,
    /// returning an "OP-9" error on a wrong count.
    /// </summary>
    static Result<object> LoadUnityObject(Type fieldType, JSONVal source, string input) {
      var loadResult = LoadArray(typeof(float[]), (List<JSONVal>)source.val, input);
      return loadResult.Match<Result<object>>(
        val => {
          int len = (val as Array).GetLength(0);
          float[] arr = new float[len];
          Array.Copy(val as Array, arr, len);

          if (fieldType == typeof(Vector2)) {
            if (len != 2) {
              return Result<object>.Err(
                new ObjectParserError(
                  JSON.ParseError(ObjectParserError.VectorLengthError, input, source.lineNum, source.charNum, source.offset), "OP-9"
                )
              );
            }
            return Result<object>.Val(new Vector2(arr[0], arr[1]));
          } else if (fieldType == typeof(Vector3)) {
            if (len != 3) {
              return Result<object>.Err(
                new ObjectParserError(
                  JSON.ParseError(ObjectParserError.VectorLengthError, input, source.lineNum, source.charNum, source.offset), "OP-9"
                )
              );
            }
            return Result<object>.Val(new Vector3(arr[0], arr[1], arr[2]));
          } else if (fieldType == typeof(Vector4)) {
            if (len != 4) {
              return Result<object>.Err(
                new ObjectParserError(
                  JSON.ParseError(ObjectParserError.VectorLengthError, input, source.lineNum, source.charNum, source.offset), "OP-9"
                )
              );
            }
            return Result<object>.Val(new Vector4(arr[0], arr[1], arr[2], arr[3]));
          } else if (fieldType == typeof(Quaternion)) {
            if (len != 4) {
              return Result<object>.Err(
                new ObjectParserError(
                  JSON.ParseError(ObjectParserError.QuaternionLengthError, input, source.lineNum, source.charNum, source.offset), "OP-9"
                )
              );
            }
            // Elements are taken in x, y, z, w order to match the Quaternion constructor.
            return Result<object>.Val(new Quaternion(arr[0], arr[1], arr[2], arr[3]));
          } else {
            return Result<object>.Val(val);
          }
        },
        err => Result<object>.Err(err)
      );
    }

    /// <summary>
    /// Makes an empty instance for LoadObject. Unity vectors are built through their constructors
    /// with zeros, except that Vector4 and Quaternion get 1 as their last (w) component; other
    /// reference types need a parameterless constructor or Activator throws.
    /// </summary>
    static object CreateInstance(Type type)
    {
      if (type == typeof(Vector2)) {
        return Activator.CreateInstance(type, 0f, 0f);
      } else if (type == typeof(Vector3)) {
        return Activator.CreateInstance(type, 0f, 0f, 0f);
      } else if (type == typeof(Vector4)) {
        return Activator.CreateInstance(type, 0f, 0f, 0f, 1f);
      } else if (type == typeof(Quaternion)) {
        return Activator.CreateInstance(type, 0f, 0f, 0f, 1f);
      } else {
        return Activator.CreateInstance(type);
      }
    }
  }

  /// <summary>
  /// Error type for conversion failures; LoadValue and LoadUnityObject pass these static messages
  /// through JSON.ParseError together with the node's position.
  /// </summary>
  public class ObjectParserError : Error {
    public ObjectParserError(string message, string code) : base(message, code) {}
    public static string NotNumericType = "ObjectParser: Variable isn't of a numeric type.";
    public static string NotFloatType = "ObjectParser: Variable isn't of a float type.";
    public static string NotBooleanType = "ObjectParser: Variable isn't a boolean.";
    public static string NotStringType = "ObjectParser: Variable isn't a string.";
    public static string NotListType = "ObjectParser: Variable isn't of a list or array type.";
    public static string NullValueType = "ObjectParser: Can't assign null to a value type.";
    public static string VectorLengthError = "ObjectParser: Wrong number of elements in Unity Vector value.";
    public static string QuaternionLengthError = "ObjectParser: Wrong number of elements in Unity Quaternion value.";
  }

}

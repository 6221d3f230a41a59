/*
 * An error value with a message and a short code; ToString gives "code: message", e.g. "HA-01: No
 * valid oauth token".
 */
namespace SOLBENIX {
  public class Error {
    public Error(string message, string code) {
      this.message = message;
      this.code = code;
    }

    public string message { get; private set; }
    public string code { get; private set; }

    public override string ToString() {
      return code + ": " + message;
    }
  }
}

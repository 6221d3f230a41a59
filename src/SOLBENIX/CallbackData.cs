namespace SOLBENIX {
  /// <summary>
  /// A reply from outside Unity to ExternalCallbackHandler: the id Make gave out and the reply's
  /// data, itself a string (often JSON).
  /// </summary>
  class CallbackData {
    public int id;
    public string data;
  }
}

namespace SOLBENIX {
  /// <summary>
  /// Value type of results and promises that carry no value. It is a class, so callers settle them
  /// with null, e.g. Result&lt;Unit&gt;.Val(null).
  /// </summary>
  public class Unit {
  }
}

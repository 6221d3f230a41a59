namespace SOLBENIX.JSON
{
  /// <summary>
  /// Type tag of a JSONVal. intNum holds a long, floatNum a double; a JSON null is an obj whose
  /// val is null.
  /// </summary>
  public enum JSONType {
    intNum,
    floatNum,
    boolean,
    str,
    array,
    obj
  }
}

/*
 * Holds an integer list named range, which is empty rather than null by default.
 */
using System.Collections.Generic;

using SOLBENIX.JSON;

namespace SOLBENIX {
public class LoopCountDef {
  public List<int> range = new List<int>();
}
}

/*
 * A list of object definitions, plus a static useNewParser flag shared by every instance.
 */
using System.Collections.Generic;

namespace SOLBENIX {
    public class ProductDef {
        public static bool useNewParser;
        public List<ObjectDef> objects = new List<ObjectDef>();
    }
}

/*
 * Holds a URL and a string-to-string materials map, which starts empty, for a mesh group.
 */
namespace SOLBENIX {

    using System;
    using System.Collections.Generic;

    using Object = System.Object;

    public class MeshGroupInfoDef {

        public Dictionary<string, string> materials = new Dictionary<string, string>();
        public string url;

        public MeshGroupInfoDef() { }
    }
}

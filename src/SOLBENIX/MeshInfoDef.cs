/*
 * Holds one mesh definition together with a material name and a URL.
 */
namespace SOLBENIX {

    using System;

    using Object = System.Object;

    public class MeshInfoDef {

        public MeshDef mesh;
        public string material;
        public string url;

        public MeshInfoDef() { }
    }
}

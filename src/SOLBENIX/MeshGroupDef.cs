/*
 * Holds a group of mesh definitions in a list that starts empty.
 */
namespace SOLBENIX {

    using System;
    using System.Collections.Generic;

    using Object = System.Object;

    public class MeshGroupDef {

        public List<MeshDef> meshes = new List<MeshDef>();

        public MeshGroupDef() { }
    }
}

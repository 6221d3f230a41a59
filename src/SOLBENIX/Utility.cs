using System;

namespace SOLBENIX {
  static class Utility {
    /// <summary>
    /// Creates the class with this full name, so platform classes are only named where they are
    /// used; default(T) when no such class is built in.
    /// </summary>
    public static T InstantiateClass<T>(string fullTypeName) {
      Type type = Type.GetType(fullTypeName);
      return type == null ? default(T) : (T)Activator.CreateInstance(type);
    }
  }
}

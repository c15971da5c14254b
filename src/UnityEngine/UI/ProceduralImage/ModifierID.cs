/*
 * Attribute for classes that stores a name string at construction and exposes it read-only through
 * Name.
 */
using System;

namespace UnityEngine.UI.ProceduralImage
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierID : System.Attribute
    {
        string name;
        public ModifierID(string name)
        {
            this.name = name;
        }
        public string Name
        {
            get
            {
                return name;
            }
        }
    }
}

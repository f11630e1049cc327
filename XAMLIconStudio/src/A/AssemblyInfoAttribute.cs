/*
 * Declares an attribute that takes one string and stores nothing.
 */
using System;

using System.Windows;

namespace A {
    class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) { }
    }
}

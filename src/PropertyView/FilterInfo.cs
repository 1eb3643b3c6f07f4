/*
 * Holds a filter's input text together with a Predicate<object> for testing items.
 */
using System;

namespace SolriTor.PropertyView
{
    internal struct FilterInfo
    {
        public string InputString;
        public Predicate<object> Predicate;
    }
}

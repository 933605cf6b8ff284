/*
 * Default for a destination field: a fixed Value or a DynamicValueProvider result, declared with a
 * Type.
 */
using System;

namespace SmartBuy.Models
{
    public class MappingFieldDefaultValue
    {
        public string Destination { get; set; }

        public Type Type { get; set; }

        public object Value { get; set; }

        public Func<object, object> DynamicValueProvider { get; set; }
    }
}

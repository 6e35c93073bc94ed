/*
 * Holds one context parameter as a .NET value and translates between the strings of the context's
 * parameter table and .NET types and directions. ContextParameters.ReadRow uses GetType and
 * GetDirection(string) to build parameters from rows, and WriteRow uses GetDataType and
 * GetDirection(Directions) to write them back, so a type or direction string survives a round trip
 * only when both maps know it.
 */
using System;

namespace DalviVio.My.Data
{
    /// <summary>
    /// One parameter of a workflow context: its name, .NET type, direction and value.
    /// </summary>
    public class ContextParameter
    {
        /// <summary>
        /// Direction of a parameter, written IN, OUT or INOUT in the context.
        /// </summary>
        public enum Directions
        {
            In,
            Out,
            InOut,
            Return,
            /// <summary>
            /// The aliases share the values of In and Out, so an Input or Output parameter is
            /// written back as IN or OUT.
            /// </summary>
            InPut = In,
            Input = In,
            OutPut = Out,
            Output = Out
        }

        /// <summary>
        /// Creates a parameter of the given type (string, double, DateTime or ContextFileReference).
        /// </summary>
        public ContextParameter(Type type, object value, string name)
        {
            Type = type;
            Value = value;
            Name = name;
            // Every new parameter starts as In; ReadRow sets the row's own direction afterwards.
            Direction = Directions.In;
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        public object Value { get; set; }

        public Directions Direction { get; set; }

        public bool HasValue
        {
            // DBNull, as read from an empty data set column, counts as no value just like null.
            get { return Value != null && Value != DBNull.Value; }
        }

        internal static Type GetType(string dataType)
        {
            switch (dataType)
            {
                case "NUMERIC":
                    return typeof(double);
                case "DATETIME":
                    return typeof(DateTime);
                case "FILE":
                    return typeof(ContextFileReference);
                // Any other string, TEXT, lowercase names and null included, gives string.
                default:
                    return typeof(string);
            }
        }

        internal static string GetDataType(Type type)
        {
            if (type == typeof(double))
                return "NUMERIC";
            if (type == typeof(DateTime))
                return "DATETIME";
            if (type == typeof(ContextFileReference))
                return "FILE";
            // Every other type, int or bool for example, is stored as TEXT, its value written
            // through textValue.
            return "TEXT";
        }

        internal static Directions GetDirection(string direction)
        {
            switch (direction)
            {
                case "OUT":
                    return Directions.Out;
                case "INOUT":
                    return Directions.InOut;
                case "RETURN":
                    return Directions.Return;
                // Matching is case-sensitive: "out" or a null direction reads as In.
                default:
                    return Directions.In;
            }
        }

        internal static string GetDirection(Directions direction)
        {
            switch (direction)
            {
                case Directions.Out:
                    return "OUT";
                case Directions.InOut:
                    return "INOUT";
                case Directions.Return:
                    return "RETURN";
                default:
                    return "IN";
            }
        }
    }
}

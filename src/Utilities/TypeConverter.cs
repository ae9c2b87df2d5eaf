using System;

namespace Utilities
{
    /// <summary>
    /// Converters between types, for List.ConvertAll.
    /// </summary>
    public static class TypeConverter
    {
        /// <summary>
        /// A converter that casts each item from TIn to TOut.
        /// </summary>
        public static Converter<TIn, TOut> ArbitraryCast<TIn, TOut>()
        {
            return delegate(TIn input)
            {
                return (TOut)(object)input;
            };
        }
    }
}

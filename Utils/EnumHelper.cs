using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    public static class EnumHelper
    {
        /// <summary>
        /// The enum's values in the order of their underlying numbers, as a new list.
        /// </summary>
        public static List<T> GetValueList<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }
    }
}

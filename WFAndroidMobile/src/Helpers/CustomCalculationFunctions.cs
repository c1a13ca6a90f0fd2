using System;
using System.Collections.Generic;
using System.Linq;
using WFCoreLib.DataModels.Generic;

namespace WFAndroidMobile.Helpers
{
    /// <summary>
    /// Sum and average helpers. The decimal overloads also return double.
    /// </summary>
    public static class CustomCalculationFunctions
    {
        /// <summary>
        /// Calculates the sum of the items in a collection of double numbers
        /// </summary>
        /// <param name="collection">List of double numbers to be calculated</param>
        public static double sum(List<double> collection)
        {
            return collection.Sum();
        }

        /// <summary>
        /// Calculates the average of the items in a collection of double numbers
        /// </summary>
        /// <param name="collection">List of double numbers to be calculated</param>
        public static double average(List<double> collection)
        {
            // Average throws InvalidOperationException on an empty list, while Sum returns 0. A
            // null list makes both throw ArgumentNullException.
            return collection.Average();
        }

        /// <summary>
        /// Calculates the sum of the items in a collection of decimal numbers
        /// </summary>
        /// <param name="collection">List of decimal numbers to be calculated</param>
        public static double sum(List<decimal> collection)
        {
            // The decimal result goes through its current-culture string form and back into a
            // double. For example, 1.5m and 2.25m give "3.75", then 3.75.
            return Double.Parse(collection.Sum().ToString());
        }

        /// <summary>
        /// Calculates the average of the items in a collection of decimal numbers
        /// </summary>
        /// <param name="collection">List of decimal numbers to be calculated</param>
        public static double average(List<decimal> collection)
        {
            return Double.Parse(collection.Average().ToString());
        }
    }
}

using System;
using System.Collections.Generic;

namespace Evtenia.Management.Utils
{
    /// <summary>
    /// <para><b>For custom comparer instantiation using lambda's</b></para>
    /// </summary>
    /// <example>
    /// <p>
    /// public HashSet&lt;long&gt; MergeCollections(IEnumerable&lt;IEnumerable&lt;long&gt;&gt; collections)
    /// {
    ///     var result = new HashSet&lt;long&gt;(Compare.UsingLambda &lt;long>((a,b) =&gt; a == b));
    ///
    ///     foreach (IEnumerable&lt;long&gt; entry in collections)
    ///     {
    ///         result.UnionWith(entry);
    ///     }
    ///
    ///     return result;
    /// }
    /// </p>
    /// <para>
    /// The hashset uses the <see cref="CompareUsingLambda{T}"/> as its comparer.
    /// </para>
    /// </example>
    public static class Compare
    {
        /// <summary>
        /// Returns an equality comparer that uses the lambda function
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public static IEqualityComparer<T1> UsingLambda<T1>(Func<T1, T1, bool> func)
        {
            return new CompareUsingLambda<T1>(func);
        }

        /// <summary>
        /// Helper class to allow LINQ statements to compare non-like objects
        /// </summary>
        /// <typeparam name="T">Object type to compare</typeparam>
        private class CompareUsingLambda<T> : EqualityComparer<T>
        {
            /// <summary>
            /// Holds the comparer delegate
            /// </summary>
            private readonly Func<T, T, bool> comparer;

            /// <summary>
            /// Constructor that assigns the delegate function
            /// </summary>
            /// <param name="comparer">Comparer with Equals() implementation</param>
            public CompareUsingLambda(Func<T, T, bool> comparer)
            {
                // A null delegate is refused here rather than at first comparison.
                Contract.Requires(!(comparer == null), "comparer cannot be null.");

                this.comparer = comparer;
            }

            /// <summary>
            /// Uses the Equals in the delegate to provide it and returns the result
            /// </summary>
            /// <param name="x">Original object</param>
            /// <param name="y">Object to compare to</param>
            /// <returns>bool</returns>
            public override bool Equals(T x, T y)
            {
                // The delegate must be symmetric and consistent, or sets and LINQ operators give
                // uneven results.
                return this.comparer(x, y);
            }

            /// <summary>
            /// Returns all objects as the same hashcode so that Equals() gets called to choose
            /// </summary>
            /// <param name="obj">Object</param>
            /// <returns>Object hashcode</returns>
            public override int GetHashCode(T obj)
            {
                // Every item falls into one hash bucket, so a HashSet does linear Equals checks;
                // lookups cost O(n).
                return 0;
            }
        }
    }
}

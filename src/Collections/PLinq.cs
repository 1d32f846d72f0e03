/*
 * Each operator walks the source with a single foreach and returns as soon as its answer is known.
 * The iterator methods run nothing, not even the null check, until they are enumerated. The
 * predicate counts are built on the matching Where overload, so their index bounds behave the same
 * way. The two-index Take and the bounded Where stop pulling items once their bound is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Evderen.PExplorer.Collections {
    /// <summary>
    /// LINQ-like helpers, all extension methods. A null source counts as empty. Sequences are
    /// enumerated lazily and no further than the answer needs, so that paged or cached children
    /// are not fetched needlessly.
    /// </summary>
    public static class PLinq {
        /// <summary>
        /// Returns default(T) (null, or 0 for int) when nothing matches, so a matching item equal
        /// to the default cannot be told from no match.
        /// </summary>
        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
            if (source != null) {
                foreach (T item in source) {
                    if (predicate(item)) {
                        return item;
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// Returns during the first iteration, so at most one item is pulled.
        /// </summary>
        public static T FirstOrDefault<T>(this IEnumerable<T> source) {
            if (source != null) {
                foreach (T item in source) {
                    return item;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Non-generic form for untyped collections; items reach the predicate as object.
        /// </summary>
        public static object FirstOrDefault(this IEnumerable source, Func<object, bool> predicate) {
            if (source != null) {
                foreach (object item in source) {
                    if (predicate(item)) {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Always walks the whole source, even when it is a list.
        /// </summary>
        public static T LastOrDefault<T>(this IEnumerable<T> source) {
            T last = default(T);
            if (source != null) {
                foreach (T item in source) {
                    last = item;
                }
            }
            return last;
        }

        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
            if (source == null) {
                yield break;
            }
            foreach (T item in source) {
                if (predicate(item)) {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Filters only the elements at indexes 0..maxIndex (inclusive) and stops after maxIndex.
        /// </summary>
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate, int maxIndex) {
            // maxIndex counts every element, matched or not. On a, b, c, d with maxIndex 2, the
            // predicate tests a, b and c, and d is never pulled. The element at maxIndex is tested
            // before the stop.
            if (source == null || maxIndex < 0) {
                yield break;
            }
            int index = 0;
            foreach (T item in source) {
                if (predicate(item)) {
                    yield return item;
                }
                if (++index > maxIndex) {
                    yield break;
                }
            }
        }

        public static int Count<T>(this IEnumerable<T> source) {
            int count = 0;
            if (source != null) {
                foreach (T item in source) {
                    count++;
                }
            }
            return count;
        }

        public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
            int count = 0;
            foreach (T item in Where(source, predicate)) {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Counts the matches among the elements at indexes 0..maxIndex (inclusive).
        /// </summary>
        public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate, int maxIndex) {
            // Count(x => x > 0, 1) on 5, -1, 7 tests only 5 and -1 and returns 1.
            int count = 0;
            foreach (T item in Where(source, predicate, maxIndex)) {
                count++;
            }
            return count;
        }

        public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
            if (source != null) {
                foreach (T item in source) {
                    if (predicate(item)) {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool Contains<T>(this IEnumerable<T> source, T value) {
            // The default comparer uses the type's Equals or IEquatable and handles null items and
            // a null value.
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            if (source != null) {
                foreach (T item in source) {
                    if (comparer.Equals(item, value)) {
                        return true;
                    }
                }
            }
            return false;
        }

        public static IEnumerable<T> Take<T>(this IEnumerable<T> source, int count) {
            // Take(count) is indexes 0 to count-1.
            return Take(source, 0, count);
        }

        /// <summary>
        /// The elements with fromIndex &lt;= index &lt; toIndex; enumeration stops at toIndex.
        /// </summary>
        public static IEnumerable<T> Take<T>(this IEnumerable<T> source, int fromIndex, int toIndex) {
            // A toIndex of 0 or less yields nothing without touching the source. Take(s, 2, 4) on
            // a to e skips a and b, yields c and d, and stops before reading e.
            if (source == null || toIndex <= 0) {
                yield break;
            }
            int index = 0;
            foreach (T item in source) {
                if (index >= fromIndex) {
                    yield return item;
                }
                if (++index >= toIndex) {
                    yield break;
                }
            }
        }

        public static T[] ToArray<T>(this IEnumerable<T> source) {
            List<T> list = new List<T>();
            if (source != null) {
                foreach (T item in source) {
                    list.Add(item);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// DataTable.Rows is a non-generic collection; this gives typed rows for the other
        /// operators. A null table is empty.
        /// </summary>
        public static IEnumerable<DataRow> AsEnumerable(this DataTable table) {
            if (table == null) {
                yield break;
            }
            foreach (DataRow row in table.Rows) {
                yield return row;
            }
        }
    }
}

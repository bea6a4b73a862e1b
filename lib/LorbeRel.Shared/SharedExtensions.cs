/*
 * Null-tolerant helpers for sequences and strings, plus a way to start a task without awaiting it
 * while still logging its failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Shared
{
    public static class SharedExtensions
    {
        private static readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        public static T[] SafeToArray<T>(this IEnumerable<T> source)
        {
            return source == null ? Array.Empty<T>() : source.ToArray();
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// A null source gives a sequence that holds only the item.
        /// </summary>
        public static IEnumerable<T> ConcatItem<T>(this IEnumerable<T> source, T item)
        {
            return (source ?? Enumerable.Empty<T>()).Append(item);
        }

        /// <summary>
        /// A null source joins to an empty string.
        /// </summary>
        public static string Join(this IEnumerable<string> source, string separator)
        {
            return string.Join(separator, source ?? Enumerable.Empty<string>());
        }

        public static void SafeDiscard(this Task task)
        {
            ObserveFailure(task);
        }

        public static void SafeIgnore(this Task task)
        {
            ObserveFailure(task);
        }

        // Nobody awaits these tasks, so their failures are logged here instead of going unobserved.
        private static void ObserveFailure(Task task)
        {
            // The continuation runs only when the task faults, so tasks that complete or are
            // canceled log nothing. A null task is skipped, and the logged exception is the
            // innermost one unwrapped from the AggregateException.
            task?.ContinueWith(t => _logger.Error("Background task failed", t.Exception?.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

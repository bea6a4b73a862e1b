/*
 * Rejects null arguments by throwing ArgumentNullException with the caller's parameter name.
 */
using System;

namespace LorbeRel.Shared
{
    public static class Guard
    {
        public static void NotNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }
    }
}

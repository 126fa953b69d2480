// Stand-in for the Dortenex M SDK (argument guards and the not-found error), written from its callers.
using System;
using System.Collections.Generic;

namespace Dortenex.M.Sdk.Utilities
{
    public static class SdkGuard
    {
        public static void NotNull(string name, object value)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        public static void NotNullOrWhiteSpace(string name, string value)
        {
            NotNull(name, value);
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("The value is blank.", name);
        }

        public static void ValidId(string name, long id)
        {
            if (id <= 0)
                throw new ArgumentOutOfRangeException(name, id, "An id must be positive.");
        }

        public static void ValidIds(string name, IEnumerable<long> ids)
        {
            NotNull(name, ids);
            foreach (var id in ids)
                ValidId(name, id);
        }

        public static void NotNullOrWhiteSpaceEach(string name, IEnumerable<string> values)
        {
            NotNull(name, values);
            foreach (var value in values)
                NotNullOrWhiteSpace(name, value);
        }
    }
}

namespace Dortenex.M.Sdk.Exceptions
{
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}

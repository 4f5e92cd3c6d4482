/*
 * An exception that carries only a message, built through its one string constructor.
 */
using System;

namespace Platforms
{
    public class PlatformHelperException : Exception
    {
        public PlatformHelperException(string message)
            : base(message)
        {
            
        }
    }
}

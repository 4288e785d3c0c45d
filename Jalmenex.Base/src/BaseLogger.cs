/*
 * Abstract logging contract with debug and info levels, each taking a format message and
 * arguments, optionally with a tag.
 */
using System;

namespace Jalmenex.Base
{
    public abstract class BaseLogger
    {
        public abstract void LogDebug(String msg, params object[] args);
        
        public abstract void LogDebug(String tag, String msg, params object[] args);

        public abstract void LogInfo(String msg, params object[] args);

        public abstract void LogInfo(String tag, String msg, params object[] args);
    }
}

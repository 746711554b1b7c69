// 替身：ReflectionStudio.Core 的日志，把消息和异常写到标准错误
using System;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Console.Error.WriteLine(message + Environment.NewLine + ex);
        }
    }
}

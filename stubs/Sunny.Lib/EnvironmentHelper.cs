// Stands in for Sunny.Lib, the maker's utility library, which cannot be had.
namespace Sunny.Lib
{
    using System;

    public static class EnvironmentHelper
    {
        /// <summary>
        /// The folder of the running executable.
        /// </summary>
        public static string CurrentExecuteDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}

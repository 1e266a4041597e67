/*
 * Runs one call of the selected work item by reflection. It builds a path to an assembly under the
 * executable directory, loads it, finds the named class and method, creates a new instance and
 * invokes the method. Every failure after the file check is logged and returned as false, so
 * Program's workers can keep counting. A missing file throws instead.
 */
namespace MultipleThreads
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using Sunny.Lib;
    using Sunny.Lib.Extension;

    public class Helper
    {
        public static bool StartWork()
        {
            // If FilePath is rooted, Path.Combine drops the execute directory. For example, with
            // the app in C:\app, FilePath "Work" and Module "Task.dll" give C:\app\Work\Task.dll.
            string modulePath = Path.Combine(EnvironmentHelper.CurrentExecuteDir, Config.DefaultConfig.SelectedWorkInfo.FilePath, Config.DefaultConfig.SelectedWorkInfo.Module);
            if (!File.Exists(modulePath))
            {
                // This throw is outside both try blocks, and ThreadMethod does not catch it, so it
                // ends the worker thread rather than counting as a failure.
                throw new FileNotFoundException(modulePath);
            }

            Type type = null;
            MethodInfo workMethod = null;

            try
            {
                Assembly assembly = Assembly.LoadFrom(modulePath);
                if (null == assembly)
                {
                    Logger.DefaultFileLogger.LogError(string.Format("{0} Could not load assembly: {1}", Thread.CurrentThread.Name, modulePath), null);
                    return false;
                }

                // GetType needs the namespace-qualified name and returns null when nothing
                // matches.
                type = assembly.GetType(Config.DefaultConfig.SelectedWorkInfo.ClassName);
                if (null == type)
                {
                    Logger.DefaultFileLogger.LogError(string.Format("{0} Could not find specified class: {1}", Thread.CurrentThread.Name, Config.DefaultConfig.SelectedWorkInfo.ClassName), null);
                    return false;
                }

                // GetMethod finds public methods by name. Overloads cause an
                // AmbiguousMatchException, which the catch below logs.
                workMethod = type.GetMethod(Config.DefaultConfig.SelectedWorkInfo.EntryMethod);
                if (null == workMethod)
                {
                    Logger.DefaultFileLogger.LogError(string.Format("{0} Could not find method: {1}", Thread.CurrentThread.Name, Config.DefaultConfig.SelectedWorkInfo.EntryMethod), null);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.DefaultFileLogger.LogError(string.Format("{0} met error:\r\n{1}", Thread.CurrentThread.Name, ex.Message), ex.StackTrace);
                return false;
            }

            try
            {
                // The class needs a public parameterless constructor. Each call gets its own
                // instance, so no instance is shared between threads.
                object instance = Activator.CreateInstance(type);
                object returnValue = null;
                // With no parameters configured the method must take no arguments. Otherwise it
                // must accept exactly one string, or Invoke throws and the catch below reports a
                // failure.
                if (string.IsNullOrEmpty(Config.DefaultConfig.SelectedWorkInfo.MethodParameters))
                {
                    returnValue = workMethod.Invoke(instance, null);
                }
                else
                {
                    returnValue = workMethod.Invoke(instance, new object[] { Config.DefaultConfig.SelectedWorkInfo.MethodParameters });
                }

                // Only a result whose text is "false" in any case, such as bool false or the
                // string "False", counts as a failure. Null, which is what void methods return,
                // and any other value count as success.
                if (returnValue != null && returnValue.ToString().Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.DefaultFileLogger.LogError(string.Format("{0} met error when excute method {1}:\r\n{2}", Thread.CurrentThread.Name, Config.DefaultConfig.SelectedWorkInfo.EntryMethod, ex.DetailMessage()), ex.StackTrace);
                return false;
            }
        }
    }
}

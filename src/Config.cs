/*
 * Holds the run settings loaded from an XML file in the Config folder beside the executable.
 * DefaultConfig is built once, when Config is first used, and the other files read everything
 * through it. The chosen run model and work item are stored as a name and an id, then looked up in
 * the two lists on first access and cached.
 */
namespace MultipleThreads
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml.Serialization;
    using Sunny.Lib;

    public class Const
    {
        public static string ExecuteDir = EnvironmentHelper.CurrentExecuteDir;
        /// <summary>
        /// The {0} placeholder takes a file name without its extension, so "config" gives
        /// &lt;execute dir&gt;/Config/config.xml.
        /// </summary>
        public static string XMLFileFullPathConst = Path.Combine(EnvironmentHelper.CurrentExecuteDir, "Config", "{0}.xml");
        /// <summary>
        /// Static fields are initialized in textual order, so XMLFileFullPathConst must stay above
        /// this line; otherwise string.Format would receive null and throw.
        /// </summary>
        public static string ConfigFileFullPath = string.Format(XMLFileFullPathConst, "config");
    }

    public class Config
    {
        /// <summary>
        /// This runs in the type initializer, so a failure here surfaces as a
        /// TypeInitializationException at the first use of Config.
        /// </summary>
        public static Config DefaultConfig = XMLSerializerHelper.DeserializeFromFile<Config>(Const.ConfigFileFullPath);

        private RunModel _selectedRunModel = null;
        private WorkInfo _selectedWorkInfo = null;

        public RunModel SelectedRunModel
        {
            get
            {
                if (_selectedRunModel == null)
                {
                    if (!string.IsNullOrEmpty(SelectedRunModelName) && this.RunModels != null && this.RunModels.Count > 0)
                    {
                        // The match ignores case, and First throws if no run model has this name.
                        // The result is cached, so changing SelectedRunModelName later has no
                        // effect until the setter clears or replaces the cache.
                        _selectedRunModel = this.RunModels.Where(p => p.Name.Equals(SelectedRunModelName, StringComparison.InvariantCultureIgnoreCase)).First();
                    }
                }
                return _selectedRunModel;
            }

            set { _selectedRunModel = value; }
        }

        public WorkInfo SelectedWorkInfo
        {
            get
            {
                if (_selectedWorkInfo == null)
                {
                    // An id of zero or less means no work item is selected, and the getter then
                    // returns null.
                    if (SelectedWorkInfoId > 0 && this.WorkInfos != null && this.WorkInfos.Count > 0)
                    {
                        // First throws when no entry has the id, and the match is cached the same
                        // way as SelectedRunModel.
                        _selectedWorkInfo = this.WorkInfos.Where(p => p.Id == SelectedWorkInfoId).First();
                    }
                }
                return _selectedWorkInfo;
            }

            set { _selectedWorkInfo = value; }
        }

        public string SelectedRunModelName { get; set; }

        public int SelectedWorkInfoId { get; set; }

        public string StatisticsFileName { get; set; }

        public List<RunModel> RunModels { get; set; }

        public List<WorkInfo> WorkInfos { get; set; }
    }

    public class RunModel
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Program passes this to Thread.Sleep, so it is in milliseconds.
        /// </summary>
        public int IntervalTime { get; set; }

        public bool ThreadAmountReadFromConfig { get; set; }

        public int MultipleThreadAmount { get; set; }

        public bool LimitRunTime { get; set; }

        /// <summary>
        /// WaitingForExit compares this against elapsed TotalMinutes, so 0.5 means thirty seconds.
        /// </summary>
        public double RunTime { get; set; }
    }

    public class WorkInfo
    {
        [XmlAttribute]
        public int Id { get; set; }

        public string ClassName { get; set; }

        public string Module { get; set; }

        public string FilePath { get; set; }

        public string EntryMethod { get; set; }

        /// <summary>
        /// When non-empty, the whole string is passed as the single argument to EntryMethod.
        /// </summary>
        public string MethodParameters { get; set; }

        public string Description { get; set; }
    }
}

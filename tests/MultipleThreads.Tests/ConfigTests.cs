/*
 * Checks how Config picks its run model by name and its work info by id, including names and ids
 * that match nothing.
 */
namespace MultipleThreads.Tests
{
    using System;
    using System.Collections.Generic;
    using Xunit;

    public class ConfigTests
    {
        [Fact]
        public void SelectionFollowsNameAndIdRules()
        {
            Config config = new Config
            {
                SelectedRunModelName = "untilctrlc",
                RunModels = new List<RunModel> { new RunModel { Name = "Timed" }, new RunModel { Name = "UntilCtrlC" } },
                SelectedWorkInfoId = 0,
                WorkInfos = new List<WorkInfo> { new WorkInfo { Id = 1 } },
            };
            // The lowercase name still picks UntilCtrlC, so the name match ignores case.
            Assert.Equal("UntilCtrlC", config.SelectedRunModel.Name);
            Assert.Null(config.SelectedWorkInfo);

            config.SelectedRunModel = null;
            config.SelectedRunModelName = "Unknown";
            // An unknown model name throws, whereas the unmatched work id above gives null.
            Assert.Throws<InvalidOperationException>(() => config.SelectedRunModel);
        }
    }
}

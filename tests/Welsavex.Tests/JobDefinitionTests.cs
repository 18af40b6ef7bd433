using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Welsavex.Tests
{
    /// <summary>The desktop UI's job files. WPF does not load under Mono, so the class is reached by reflection.</summary>
    public class JobDefinitionTests
    {
        [Fact]
        public void A_saved_job_loads_back_with_the_same_values()
        {
            // Loads the Debug build, so the UI project must be built in Debug before this test
            // runs.
            Type job = Assembly.LoadFrom(Path.Combine(Suite.Root, "PDFJunction.UI", "bin", "Debug", "PDFJunction.UI.exe")).GetType("PDFJunction.UI.JobDefinition");
            // Passing true allows a non-public parameterless constructor.
            object saved = Activator.CreateInstance(job, true);
            string[] names = { "Operation", "Sourcetype", "Sourcefiles", "Target", "Joboptions", "Advancedflags", "Metadata", "Security", "Docoptions", "Logfile" };
            foreach (string name in names)
                job.GetProperty(name).SetValue(saved, name.ToLower() + " value");
            string file = Path.Combine(Suite.NewFolder(), "job.xml");
            Assert.True((bool)job.GetMethod("SaveJobDefinition").Invoke(saved, new object[] { file }));

            // Invoked with a null target because LoadJobDefinition is static.
            object loaded = job.GetMethod("LoadJobDefinition").Invoke(null, new object[] { file });
            foreach (string name in names)
                Assert.Equal(name.ToLower() + " value", job.GetProperty(name).GetValue(loaded));
        }
    }
}

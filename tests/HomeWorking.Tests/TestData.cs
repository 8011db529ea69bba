using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

// The tests share GlobalData, the view models' singletons and one local store.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HomeWorking.Tests
{
    internal static class TestData
    {
        public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "HomeWorking.Tests." + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Points the program's data folder at a fresh folder and gives .NET 10 the GB2312 code
        /// page that .NET Framework has built in.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("HOMEWORKING_DATA", DataDir);
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}

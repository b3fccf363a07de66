using System.Reflection;
using System.Runtime.Serialization;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Core;
using de.solleNix.paperCMD.License;

namespace paperCMD.Tests.Api
{
    /// <summary>
    /// The licence stand-in refuses, so PaperCMDApi's constructor throws. The tests begin behind that
    /// check: the analyser gets the objects its constructor gives it after the check (licence,
    /// processor, settings, pipeline). The licence's usage counter stays in force.
    /// </summary>
    internal static class BehindGate
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        internal static PaperCMDApi Api(PaperCMDSetting engine, Setting setting = null)
        {
            var api = (PaperCMDApi)FormatterServices.GetUninitializedObject(typeof(PaperCMDApi));
            void Set(string field, object value) => typeof(PaperCMDApi).GetField(field, Private).SetValue(api, value);
            Set("license", new PaperCMDLicense());
            Set("processor", new InternalImageProcessor());
            Set("maxDegreeOfParallelismFromLicense", 2);
            Set("setting", setting ?? new Setting(new DetectionSetting()));
            Set("paperCMDSetting", engine);
            Set("separationTemplateSetting", new SeparationTemplateSetting());
            typeof(PaperCMDApi).GetMethod("SetupDataflow", Private).Invoke(api, new object[] { 2 });
            return api;
        }

        /// <summary>Runs one of the analyser's own private steps.</summary>
        internal static object Step(this PaperCMDApi api, string method, params object[] args) =>
            typeof(PaperCMDApi).GetMethod(method, Private).Invoke(api, args);

        internal static InternalImageProcessor Processor(this PaperCMDApi api) =>
            (InternalImageProcessor)typeof(PaperCMDApi).GetField("processor", Private).GetValue(api);
    }
}

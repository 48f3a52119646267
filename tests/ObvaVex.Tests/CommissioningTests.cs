using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Services;
using ObvaVex.InternalErrors;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using Pribero.Compiler.DataModel;
using Pribero.Compiler.Helpers;
using Xunit;

namespace ObvaVex.Tests
{
    [Collection("IoC")]
    public class CommissioningTests
    {
        private static readonly ApplicationInfo App = new ApplicationInfo
        {
            Name = "Plant", Guid = new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"), Crc = 7, Version = "1.2"
        };

        /// <summary>Watch standing in for the device: it records the values written.</summary>
        private class FakeWatch : IWatch
        {
            public readonly List<ValueUnion> Written = new List<ValueUnion>();
            public event EventHandler<WatchValue> ValueChanged { add { } remove { } }
            public DataKind DataKind => DataKind.NONE;
            public int Capacity => 1;
            public bool IsMonitored { get; set; }
            public IReadOnlyList<WatchValue> Values => new WatchValue[0];
            public bool Read(out ValueUnion? value) { value = null; return false; }
            public bool Write(ValueUnion value) { Written.Add(value); return true; }
        }

        private static Workspace NewWorkspace()
        {
            IoC.Reset();
            var workspace = new Workspace();
            var data = new WorkspaceData
            {
                Name = "Plant",
                Info = App,
                Parameters = new[]
                {
                    new ParameterData("Setpoint") { DataKind = DataKind.REAL, Min = "0", Max = "100", DefaultValue = "20" },
                    new ParameterData("Mode") { DataKind = DataKind.INT },
                    new ParameterData("Pump") { DataKind = DataKind.BOOL },
                    new ParameterData("Delay") { DataKind = DataKind.INT, Attributes = new[] { ParameterAttributes.System } },
                }
            };
            Assert.Equal(Errs.ErrNone, workspace.Load(data));
            return workspace;
        }

        private static Configuration NewConfiguration(Workspace workspace, string name, params string[] nameValues)
        {
            var data = new ConfigurationData(name)
            {
                Parameters = Enumerable.Range(0, nameValues.Length / 2)
                    .Select(i => new ParameterData(nameValues[2 * i]) { Value = nameValues[2 * i + 1] }).ToArray()
            };
            return new Configuration(data, workspace);
        }

        [Fact]
        public void WorkspaceSurvivesPlainAndEncryptedSaveAndLoad()
        {
            var workspace = NewWorkspace();
            workspace.AddProfile(new Profile(new ProfileData("Installer")
            {
                Password = "Mode",
                Parameters = new[] { new ParameterData("Setpoint") { ReadOnly = true }, new ParameterData("Pump") }
            }, workspace));
            Assert.True(workspace.ImportLanguage(Language.Parse(new LanguageData
            {
                Name = "it",
                Values = new[] { new LanguageValue("Setpoint", "Consigna"), new LanguageValue("Ghost", "x") }
            })));
            workspace.AddConfiguration(NewConfiguration(workspace, "Comfort", "Setpoint", "21.5"));

            string dir = Path.Combine(Path.GetTempPath(), "obvavex-ws-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                foreach (var (saveType, plain) in new[] { (Workspace.SaveTypes.Unencrypted, true), (Workspace.SaveTypes.Encrypted, false) })
                {
                    string path = Path.Combine(dir, saveType + ".spark");
                    workspace.Save(path, saveType);
                    Assert.Equal(plain, File.ReadAllText(path).StartsWith("<"));

                    var loaded = new Workspace();
                    Assert.Equal(Errs.ErrNone, loaded.Load(WorkspaceData.Load(path)));
                    Assert.Equal(plain, loaded.Unencrypted);
                    Assert.Equal("Plant", loaded.Name);
                    Assert.Equal(App.Guid, loaded.Info.Guid);
                    Assert.Equal(new[] { "Delay", "Mode", "Pump", "Setpoint" }, loaded.Parameters.Select(p => p.Name).OrderBy(n => n));
                    var setpoint = loaded.GetParameter("Setpoint");
                    Assert.Equal(DataKind.REAL, setpoint.DataKind);
                    Assert.Equal("0.0..100.0", setpoint.Limits);
                    Assert.Equal(new[] { ParameterAttributes.System }, loaded.GetParameter("Delay").Attributes);

                    var profile = loaded.GetProfile("Installer");
                    Assert.Same(loaded.GetParameter("Mode"), profile.Password);
                    Assert.True(profile.GetParameter("Setpoint").ReadOnly);
                    Assert.False(profile.GetParameter("Pump").ReadOnly);

                    var language = loaded.GetLanguage("it");
                    Assert.Equal("Consigna", language.GetValue("Setpoint"));
                    Assert.Null(language.GetValue("Ghost"));

                    Assert.Equal("21.5", loaded.GetConfiguration("Comfort").GetParameter("Setpoint").Value);

                    // Saving with LeaveUnchanged keeps the format the workspace was loaded from
                    string again = Path.Combine(dir, saveType + "-again.spark");
                    loaded.Save(again);
                    Assert.Equal(plain, File.ReadAllText(again).StartsWith("<"));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ApplyingConfigurationWritesValidValuesAndReportsTheOthers()
        {
            var workspace = NewWorkspace();
            var pumpWatch = new FakeWatch();
            var setpointWatch = new FakeWatch();
            workspace.GetParameter("Pump").Watch = pumpWatch;
            workspace.GetParameter("Setpoint").Watch = setpointWatch;
            workspace.GetParameter("Delay").Watch = new FakeWatch();

            // "Ghost" is not in the workspace: the configuration drops it.
            // "Mode" has no watch: the device does not know it.
            var configuration = NewConfiguration(workspace, "Comfort", "Setpoint", "21.5", "Mode", "2", "Pump", "true", "Delay", "5", "Ghost", "1");
            Assert.Null(configuration.GetParameter("Ghost"));
            configuration.GetParameter("Setpoint").Value = "150";   // out of range
            configuration.GetParameter("Delay").Value = "abc";      // unparsable

            var manager = new ConfigurationManager();
            var applied = new List<string>();
            manager.ApplyingValue += (s, e) => applied.Add(e.Parameter.Name);
            manager.Init(verify: false, verifyDelay: 0, stopOnError: false, smartApply: false);
            Assert.True(manager.ApplyConfiguration(configuration));

            Assert.Equal(new[] { "Pump" }, applied);
            Assert.True(Assert.Single(pumpWatch.Written).BOOL);
            Assert.Empty(setpointWatch.Written);
            var errors = manager.Diagnostics.Where(d => d.Type == DiagnosticType.Error).ToArray();
            Assert.Equal(new[] { "Delay", "Mode", "Setpoint" }, errors.Select(d => d.ParameterName).OrderBy(n => n));
            Assert.Contains("150", errors.Single(d => d.ParameterName == "Setpoint").Description);
            Assert.Contains("Mode", errors.Single(d => d.ParameterName == "Mode").Description);
            Assert.Contains(manager.Diagnostics, d => d.Type == DiagnosticType.Message && d.Description == Commissioning.Resources.CommissioningStrings.ConfigurationAppliedWithWarnings);

            // Stopping on error, nothing is written
            pumpWatch.Written.Clear();
            manager.Init(verify: false, verifyDelay: 0, stopOnError: true, smartApply: false);
            Assert.False(manager.ApplyConfiguration(configuration));
            Assert.Empty(pumpWatch.Written);
            Assert.Contains(manager.Diagnostics, d => d.Description == Commissioning.Resources.CommissioningStrings.UnableToApplyConfiguration);
        }

        [Fact]
        public void ComparerGivesMatchUnmatchOnlyAAndOnlyB()
        {
            var workspace = NewWorkspace();
            var a = NewConfiguration(workspace, "A", "Setpoint", "21.5", "Mode", "1", "Pump", "true", "Delay", "3");
            var b = NewConfiguration(workspace, "B", "Setpoint", "21.5", "Mode", "2", "Delay", "4");
            a.RemoveParameter("Delay");

            var comparer = new ConfigurationComparer();
            Assert.True(comparer.Compare(a, b, false, true, workspace, ParameterAttributes.Password));

            var status = comparer.Result.ToDictionary(p => p.Name, p => p.Status);
            Assert.Equal(ParameterCompareStatus.Match, status["Setpoint"]);
            Assert.Equal(ParameterCompareStatus.Unmatch, status["Mode"]);
            Assert.Equal(ParameterCompareStatus.OnlyA, status["Pump"]);
            Assert.Equal(ParameterCompareStatus.OnlyB, status["Delay"]);
            Assert.Equal("1", comparer.ResultUnMatch.Single().ValueA);
            Assert.Equal("2", comparer.ResultUnMatch.Single().ValueB);
            Assert.True(comparer.Status.HasFlag(ConfigurationComparer.CompareStatus.SameType));
            Assert.True(comparer.Status.HasFlag(ConfigurationComparer.CompareStatus.SameCRC));
            Assert.False(comparer.Status.HasFlag(ConfigurationComparer.CompareStatus.SameParameters));

            // Parameters with a skipped attribute are left out of the comparison
            comparer.Compare(a, b, false, false, workspace, ParameterAttributes.System);
            Assert.DoesNotContain(comparer.Result, p => p.Name == "Delay");
        }

        [Fact]
        public void IsaiZonesLoadedFromXmlConvertValues()
        {
            const string xml =
                "<ixml:isai xmlns:ixml=\"http://www.pribero.com/pco_os/isai/ixml\" pGUID=\"6f9619ff\" swName=\"Plant\">" +
                "<isai_uom><zone id=\"2\"><item id=\"62\" to=\"64\" factor=\"1.8\" offset=\"32\" /></zone></isai_uom>" +
                "</ixml:isai>";
            var sections = ISAIHelper.Load(Encoding.UTF8.GetBytes(xml));
            Assert.Equal("Plant", sections.swName);
            try
            {
                ISAIConversionService.Load(sections);
                Assert.Equal(new ISAI_UoMZoneIndexT?[] { ISAI_UoMZoneIndexT.Item0, ISAI_UoMZoneIndexT.Item2 }, ISAIConversionService.AvailableZones);

                // Without a zone the value is left as it is
                Assert.Equal(21.5, ISAIConversionService.ConvertValueFrom(new ValueUnion(21.5), DataKind.LREAL, ISAI_VarUoMT.Item62).LREAL);

                ISAIConversionService.ConversionZone = ISAI_UoMZoneIndexT.Item2;
                Assert.Equal(70.7, ISAIConversionService.ConvertValueFrom(new ValueUnion(21.5), DataKind.LREAL, ISAI_VarUoMT.Item62).LREAL, 6);
                Assert.Equal(21.5, ISAIConversionService.ConvertValueTo(new ValueUnion(70.7), DataKind.LREAL, ISAI_VarUoMT.Item62).LREAL, 6);
                Assert.Equal("°F", ISAIConversionService.GetConvertedSymbol(ISAI_VarUoMT.Item62));
                Assert.Equal("°C", ISAIConversionService.GetSymbol(ISAI_VarUoMT.Item62));
            }
            finally
            {
                ISAIConversionService.Unload();
            }
        }

        [Fact]
        public void BinaryConfigurationsEncodeAndDecode()
        {
            var workspace = NewWorkspace();
            var comfort = NewConfiguration(workspace, "Comfort", "Setpoint", "21.5", "Mode", "-2", "Pump", "true", "Ghost", "1");
            comfort.AutoStart = true;
            var eco = NewConfiguration(workspace, "Eco", "Setpoint", "18");
            var layout = new CommissioningLayoutInfo
            {
                Name = CommissioningInfo.ParametersLayoutName,
                Parameters = new[]
                {
                    new ParameterLayoutInfo { Name = "Setpoint", Segment = SegmentKind.Retain, Offset = 0x10 },
                    new ParameterLayoutInfo { Name = "Mode", Segment = SegmentKind.Ram, Offset = 0x010203 },
                    new ParameterLayoutInfo { Name = "Pump", Segment = SegmentKind.Ram, Offset = 0x20, Bit = 3 },
                }
            };

            byte[] single = BinaryConfig.GenerateBinaryConfiguration(comfort, layout, out uint crc);
            byte[] payload = CompressionHeader.Decompress(single);
            Assert.Equal(Crc32.GetCrc(payload), crc);
            var expected = new List<byte> { 0x80, 8 };
            expected.AddRange(Encoding.ASCII.GetBytes("Comfort"));
            expected.AddRange(new byte[] { 0, 2, 0 });                                  // name end, 2 RAM parameters
            expected.AddRange(new byte[] { 0x03, 0x02, 0x01, 0x02, 0xFE, 0xFF });       // Mode: offset, size 2, -2
            expected.AddRange(new byte[] { 0x20, 0, 0, 0x30, 0x01 });                   // Pump: offset, bit 3, true
            expected.AddRange(new byte[] { 0x10, 0, 0, 0x04 });                         // Setpoint: offset, size 4
            expected.AddRange(BitConverter.GetBytes(21.5f));
            Assert.Equal(expected.ToArray(), payload);

            var info = new CommissioningInfo { Info = App, Layouts = new[] { layout } };
            byte[] set = BinaryConfig.GenerateBinaryConfigurations(new[] { comfort, eco }, info, out uint _);
            var names = BinaryConfig.GetEmbeddedConfigurationsNames(set, out uint setCrc);
            Assert.Equal(new[] { new KeyValuePair<string, bool>("Comfort", true), new KeyValuePair<string, bool>("Eco", false) }, names);
            Assert.NotEqual(0u, setCrc);
        }
    }
}

/*
 * Checks server-side contract and entity types with no service running. It covers a service
 * contract exposing an operation, content-property keys encoding their flags and clones copying
 * them, settings dropping values equal to their default, and the back-end flag stored as a tag. A
 * small BaseSettings subclass supplies the category name the settings test needs.
 */
using System.Collections.Generic;
using System.ServiceModel.Description;
using LorvoDex.Entities;
using LorvoDex.Services;
using Valvavel.Contracts.Server.Definitions;
using Xunit;

namespace Tests.LorvoDex
{
    public class ContractsTests
    {
        /// <summary>Settings whose name-only overloads use a category</summary>
        private class VideoSettings : BaseSettings
        {
            public override string CategoryName
            {
                get { return "Video"; }
            }
        }

        [Fact]
        public void ScriptServicesOfferTheDataSourceListing()
        {
            // ContractDescription.GetContract reflects over the interface's operation contract
            // methods, so Find returns null if the operation is not part of the contract.
            Assert.NotNull(ContractDescription.GetContract(typeof(IScriptServices)).Operations.Find("GetAllDataSources"));
        }

        [Fact]
        public void ContentPropertiesKeysTellTheirFlagsApartAndClonesKeepThem()
        {
            ContentProperties plain = new ContentProperties(1280, 720, 0, int.MaxValue, new System.TimeSpan(0, 1, 0), FitModes.Fill);
            ContentProperties thumb = plain.Clone();
            thumb.IsThubmnail = true;
            // int.MaxValue shows up as MAX in the key, and the thumbnail flag adds _thumb at the
            // end.
            Assert.Equal("1280x720r0sMAXmFill_thumb", thumb.ToString());
            ContentProperties partial = new ContentProperties(1280, 720, 0, new Dictionary<string, string> { { "{UserData1}", "lobby" } }, FitModes.Fill);
            partial.UnpackOnServer = true;
            // The user-data value adds _lobby after the fit mode, and UnpackOnServer adds _unpack
            // after that.
            Assert.Equal("1280x720r0sMAXmFill_lobby_unpack", partial.ToString());

            ContentProperties set = new ContentProperties { IsThubmnail = true, UnpackOnServer = true, AllowRepeat = false, MaxNumRepeats = 3, UnsubscribeAfterDownload = true };
            ContentProperties copy = set.Clone();
            // The boxed values are compared one by one, so a clone that drops any of the four
            // flags or the repeat count fails.
            Assert.Equal(new object[] { true, true, false, 3, true }, new object[] { copy.IsThubmnail, copy.UnpackOnServer, copy.AllowRepeat, copy.MaxNumRepeats, copy.UnsubscribeAfterDownload });
        }

        [Fact]
        public void ValuesSetUnlessDefaultAreReadBackUnderTheCategory()
        {
            VideoSettings settings = new VideoSettings();
            // 900kb differs from the 800kb default, so it is stored and read back.
            settings.SetValueIfNotDefault("Bitrate", "900kb", "800kb");
            Assert.Equal("900kb", settings.GetValue("Bitrate"));
            // Setting the default value again must remove the stored one, not keep it, which
            // leaves InternalSettings empty.
            settings.SetValueIfNotDefault("Bitrate", "800kb", "800kb");
            Assert.False(settings.HasValue("Bitrate"));
            Assert.Empty(settings.InternalSettings);
        }

        [Fact]
        public void TheBackEndMarkerLeavesTheOtherTags()
        {
            MediaServerDetailDTO server = new MediaServerDetailDTO { Type = ServerType.MediaServer, BaseDetail = new BaseDetailDTO { Tags = "news,oslo" } };
            // Turning the flag on appends BACKEND to the comma list of tags.
            server.IsBackEndServer = true;
            Assert.True(server.IsBackEndServer);
            Assert.Equal("news,oslo,BACKEND", server.BaseDetail.Tags);
            // Turning the flag off removes only that tag and leaves news and oslo in their order.
            server.IsBackEndServer = false;
            Assert.False(server.IsBackEndServer);
            Assert.Equal("news,oslo", server.BaseDetail.Tags);
        }
    }
}

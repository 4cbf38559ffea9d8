/*
 * Reads notifications as the calling app sends them, and as a later copy relays them to the first.
 */
using System;
using Newtonsoft.Json;
using Xunit;

namespace CyraRa.Tests
{
    /// <summary>
    /// Every NotificationModel read here must show the same nine values, whether it comes straight
    /// from JSON or from a relayed request.
    /// </summary>
    public class NotificationDataTests
    {
        /// <summary>
        /// Each of the nine DataMember names is set, and both enums use their EnumMember strings,
        /// so a name or enum string that fails to match shows up as a wrong or default value.
        /// </summary>
        const string everyField = @"{
            ""title"": ""Ada"", ""body"": ""Lunch?"", ""icon"": ""https://example.com/ada.png"",
            ""initials"": ""AL"", ""column_background"": ""#4D394B"", ""menu_background"": ""#3E313C"",
            ""text_color"": ""#FFFFFF"", ""screen_corner"": ""top_left"", ""display_choice"": ""primary"" }";

        static void assertEveryField(NotificationModel model)
        {
            Assert.Equal("Ada", model.Title);
            Assert.Equal("Lunch?", model.Body);
            Assert.Equal(new Uri("https://example.com/ada.png"), model.IconUri);
            Assert.Equal("AL", model.Initials);
            Assert.Equal("#4D394B", model.ColumnBackground);
            Assert.Equal("#3E313C", model.MenuBackground);
            Assert.Equal("#FFFFFF", model.TextColor);
            Assert.Equal(ScreenCorner.TopLeft, model.ScreenCorner);
            Assert.Equal(DisplayChoice.Primary, model.DisplayChoice);
        }

        [Fact]
        public void ModelReadsEveryFieldAndDefaultsMissingOnes()
        {
            assertEveryField(new NotificationModel(everyField));

            // Icon and both enum fields are left out, so IconUri must be null and the enums fall
            // back to their defaults, which the test expects to be BottomRight and SameAsApp.
            var plain = new NotificationModel(@"{ ""title"": ""Ada"", ""body"": ""Lunch?"", ""initials"": ""AL"" }");
            Assert.Null(plain.IconUri);
            Assert.Equal(ScreenCorner.BottomRight, plain.ScreenCorner);
            Assert.Equal(DisplayChoice.SameAsApp, plain.DisplayChoice);
        }

        [Fact]
        public void RelayedNotificationKeepsEveryField()
        {
            var request = new PipeRequest {
                Notification = JsonConvert.DeserializeObject<HTML5Notification>(everyField),
                ResponsePipe = "reply",
                PidToActivate = 42
            };

            // The request is serialized and read back with Json.NET, so every notification field,
            // the response pipe name and the process id must survive that round trip.
            var relayed = JsonConvert.DeserializeObject<PipeRequest>(JsonConvert.SerializeObject(request));

            assertEveryField(new NotificationModel(relayed.Notification));
            Assert.Equal("reply", relayed.ResponsePipe);
            Assert.Equal(42, relayed.PidToActivate);
        }
    }
}

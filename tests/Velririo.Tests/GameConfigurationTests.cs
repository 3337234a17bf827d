/*
 * Tests GameConfiguration.LoadFromXml against the config.xml copied next to the test binaries and
 * against small hand-written documents. Each load runs on a new instance, so nothing carries over
 * between cases, and each case checks both the returned flag and the settings left behind.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace Velririo.Tests
{
	public class GameConfigurationTests
	{
		/// <summary>
		/// Activator with nonPublic true reaches the constructor even if it is not public, giving a
		/// separate instance that holds only its defaults.
		/// </summary>
		private static GameConfiguration Fresh()
		{
			return (GameConfiguration)Activator.CreateInstance(typeof(GameConfiguration), true);
		}

		private static string ConfigXml()
		{
			return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "config.xml"));
		}

		[Fact]
		public void LoadsTheServerSettingsFromConfigXml()
		{
			GameConfiguration configuration = Fresh();
			// A fresh instance skips the login screen by default, and the loaded file turns this
			// off.
			Assert.True(configuration.SkipLoginScreen);

			Assert.True(configuration.LoadFromXml(ConfigXml()));

			Assert.Equal("http://127.0.0.1:8091/profile", configuration.ServiceUrl);
			Assert.Equal("file:///srv/game/data/intro.jpg", configuration.IntroImage);
			Assert.Equal(4f, configuration.IntroImageTimer);
			Assert.Equal(new[] { "http://127.0.0.1:8091/ads/loading.png" }, configuration.AdvertisingLoadingSlot);
			Assert.Equal(2, configuration.AdvertisingFieldSlots.Count);
			Assert.False(configuration.SkipLoginScreen);
			Assert.True(configuration.ChangeLogo);
			Assert.True(configuration.LockMultiplayer);
			Assert.False(configuration.UseUDP);
			Assert.Equal("127.0.0.1:8090", configuration.ServiceDirector);
			Assert.Equal("A", configuration.Button1);
			Assert.Equal("S", configuration.Button2);

			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				// Under de-DE the decimal separator is a comma, so a culture-dependent parse would
				// not give 2.5; the expected 2.5 requires a culture-independent parse. The Replace
				// assumes the timer is the only element whose text is exactly 4.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				configuration = Fresh();
				Assert.True(configuration.LoadFromXml(ConfigXml().Replace(">4<", ">2.5<")));
				Assert.Equal(2.5f, configuration.IntroImageTimer);
			}
			finally
			{
				// Restored even when an assertion fails, so later tests run under the original
				// culture.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void RejectsADocumentWithoutServerConfigurationOrWithANonBooleanFlag()
		{
			// A document whose root is not server-configuration is rejected.
			Assert.False(Fresh().LoadFromXml("<settings><skip-login>true</skip-login></settings>"));
			// An extra empty server-configuration element nested inside the real one also makes
			// the load fail.
			Assert.False(Fresh().LoadFromXml(ConfigXml().Replace("<server-configuration>", "<server-configuration><server-configuration/>")));

			GameConfiguration configuration = Fresh();
			// A flag must be true or false, so yes fails the load; SkipLoginScreen still ends
			// false, not the default true, so a failed load can leave the settings changed.
			Assert.False(configuration.LoadFromXml(ConfigXml().Replace("<change_logo>true", "<change_logo>yes")));
			Assert.False(configuration.SkipLoginScreen);
		}
	}
}

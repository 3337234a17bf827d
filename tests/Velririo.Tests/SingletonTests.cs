/*
 * Checks that Singleton hands out one shared instance and rejects types whose constructor is not
 * private.
 */
using Xunit;

namespace Velririo.Tests
{
	public class SingletonTests
	{
		public class WithPublicConstructor
		{
		}

		internal class WithInternalConstructor
		{
			internal WithInternalConstructor() { }
		}

		[Fact]
		public void GivesOneInstanceAndRefusesClassesWithoutAPrivateConstructor()
		{
			// Two reads of Instance must give the same object.
			Assert.Same(Singleton<GameConfiguration>.Instance, Singleton<GameConfiguration>.Instance);
			// Both public and internal constructors must raise SingletonException on first access.
			Assert.Throws<SingletonException>(() => Singleton<WithPublicConstructor>.Instance);
			Assert.Throws<SingletonException>(() => Singleton<WithInternalConstructor>.Instance);
		}
	}
}

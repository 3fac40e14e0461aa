using JoinFS;
using Xunit;

// the tests share one settings store, one simulator stand-in and the network ports: one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JoinFS.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void WrittenValuesReadBackAndMissingOnesGiveTheDefault()
		{
			Settings.WriteInt32("TestPort", 6112);
			Settings.WriteString("TestNickname", "Pilot One");
			Assert.Equal(6112, Settings.ReadInt32("TestPort", 0));
			Assert.Equal("Pilot One", Settings.ReadString("TestNickname"));
			Assert.Equal("Pilot", Settings.ReadString("TestNickname", 5));
			Assert.Equal(42, Settings.ReadInt32("TestMissing", 42));
			// names match without regard to case, as in the Windows registry
			Settings.WriteInt32("testport", 0);
			Assert.Equal(0, Settings.ReadInt32("TestPort", 1));
			Assert.Equal("", Settings.ReadString("TestMissingString"));
		}
	}
}

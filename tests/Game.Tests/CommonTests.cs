using System.Collections.Generic;
using Xunit;

public class CommonTests
{
	[Fact]
	public void Md5SumIsLowercaseHexOfUtf8Text()
	{
		// The server checks these hashes, e.g. md5(deviceId + secret).
		Assert.Equal("5d41402abc4b2a76b9719d911017c592", Common.Md5Sum("hello"));
		// Non-ASCII names hash as UTF-8 bytes.
		Assert.Equal("66ddcd97cfdeabb2f6fb8a999b4bc76f", Common.Md5Sum("\u00e9"));
	}

	[Fact]
	public void ShuffleListGivesANewListInAnotherOrderAndLeavesTheCallersAsItIs()
	{
		var list = new List<int>();
		for (int i = 0; i < 20; i++) list.Add(i);
		var unshuffled = new List<int>(list);

		List<int> shuffled = Common.ShuffleList(list);

		Assert.Equal(unshuffled, list);
		Assert.NotEqual(unshuffled, shuffled);   // one order in 20! is the same
		shuffled.Sort();
		Assert.Equal(unshuffled, shuffled);
	}

	[Fact]
	public void StringMaxLengthCutsLongTextAndAddsPostfix()
	{
		Assert.Equal("Alex..", Common.StringMaxLength("Alexander", 4, ".."));
		Assert.Equal("Ann", Common.StringMaxLength("Ann", 4, ".."));
	}
}

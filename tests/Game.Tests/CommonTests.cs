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
	public void ShuffleListKeepsEveryElementOnce()
	{
		var list = new List<int>();
		for (int i = 0; i < 20; i++) list.Add(i);

		List<int> shuffled = Common.ShuffleList(list);

		shuffled.Sort();
		Assert.Equal(list, shuffled);
	}

	[Fact]
	public void StringMaxLengthCutsLongTextAndAddsPostfix()
	{
		Assert.Equal("Alex..", Common.StringMaxLength("Alexander", 4, ".."));
		Assert.Equal("Ann", Common.StringMaxLength("Ann", 4, ".."));
	}
}

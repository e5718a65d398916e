using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static string Label(string planet)
	{
		return Object.FindObjectsOfType<TextMesh>().First(t => t.text.Contains(">" + planet + "<")).text;
	}

	[Fact]
	public void MissionMapListsEachBodysMissions()
	{
		Harness.Start("Menu");
		Harness.Do("wait 3");
		Assert.Contains("Landing", Label("Orphey"));
		Assert.Contains("3 " + Text.get(49), Label("Terra"));
		Assert.Equal(0, Host.exceptions);
	}
}

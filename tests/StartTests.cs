using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Level1StartsWithItsScriptsJoined()
    {
        Play.Run("wait 1");

        Assert.Equal("level1", CrossSceneInfo.SINGLETON.SceneName);
        Assert.Null(Play.Find("LooseScreen"));
        // The enemy at x 1 heads for the nearer end point, at x 4.
        Assert.True(Play.Find("Enemy").transform.position.x > 1.5f);

        Program.Run("mana");
        Assert.Equal("Rift", Play.Find("Rift").GetComponent<Animator>().ToString());
    }
}

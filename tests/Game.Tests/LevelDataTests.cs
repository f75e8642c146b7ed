/*
 * Reads the shipped level file from the game's root as bytes, decodes it with CLevelData.Read,
 * then checks the level count, level 1's fields, board corners and star, and the types stored in
 * levels 4, 10 and 30.
 */
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelDataTests
    {
        [Fact]
        public void ShippedLevelsReadBackAsTheToolWroteThem()
        {
            var data = new CLevelData();
            data.Read(File.ReadAllBytes(Path.Combine(GameRunner.FindRoot(), CLevelData.filename)));

            Assert.Equal(30, data.items.Length);
            var first = data.items[0];
            Assert.Equal(1, first.levelID);
            Assert.Equal(1, first.chapterID);
            Assert.Equal(0.4f, first.PassPercent);
            // Level 1's board corners run clockwise from the bottom left, a 3 x 8 rectangle
            // centred on the origin.
            Assert.Equal(new[] { new Vector2(-1.5f, -4f), new Vector2(-1.5f, 4f), new Vector2(1.5f, 4f), new Vector2(1.5f, -4f) },
                first.points.ConvertAll(p => p.point).ToArray());
            Assert.Single(first.stars);
            Assert.Equal(Star.enType.Standard, first.stars[0].type);
            Assert.Equal(Vector2.zero, first.stars[0].bornPosition);
            Assert.Equal(Star.enType.Score, data.items[3].stars[0].type);
            Assert.Equal(enBossType.Doom, data.items[9].doomBoss[0].bossType);
            // Index 29 is the thirtieth and last level.
            Assert.Equal(3, data.items[29].chapterID);
        }
    }
}

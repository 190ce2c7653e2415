/*
 * Checks that a save and the ad settings come back unchanged after being written and read again,
 * in XML and in binary. MakeSave builds one fixed SaveGame, and each save test writes it and reads
 * it back through a factory method. AssertSame then checks the result field by field against the
 * literal values MakeSave set. The Move test sends one value through both formats and checks both
 * copies with a single assertion. Test parallelization is turned off for the whole assembly.
 */
using System;
using Skill.Advertisement;
using Skill.Framework.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The saved progress and the ad settings, written and read back whole, so a field written under one
/// name or in one order and read under another is caught.
/// </summary>
public class SaveTests
{
    /// <summary>
    /// Covers nested arrays at two depths (marble undoes inside marbles, plus top-level undo
    /// groups), as well as flags and a cost. Marble 1 gets no Undoes, so it also checks how a
    /// missing array is stored.
    /// </summary>
    static SaveGame MakeSave()
    {
        var save = new SaveGame();
        save.Score = 1234;
        save.Level = 17;
        save.Marbles = new[]
        {
            new SaveGame.MarbleState { Id = 0, I = 2, J = 5, Undoes = new[] { new SaveGame.MarbleUndoState { I = 2, J = 1, Position = new Vector3(-2.5f, 0, -1.5f), Rotation = Quaternion.Euler(0, 90, 30) } } },
            new SaveGame.MarbleState { Id = 1, I = 8, J = 5 },
        };
        save.Undoes = new[] { new SaveGame.UndoState { MarbleIds = new[] { 0, 1 } } };
        save.Bought = new[] { 3, 4 };
        save.SelectedGround = 1;
        save.SelectedMarble = 2;
        save.Adv = true;
        save.Comment = true;
        save.Cost = 120;
        return save;
    }

    /// <summary>
    /// Checks most fields against literals rather than against expected, so a writer and reader
    /// that agreed on a wrong value would still fail. Only the Vector3 and Quaternion are compared
    /// with expected, using their == operators.
    /// </summary>
    static void AssertSame(SaveGame expected, SaveGame actual)
    {
        Assert.Equal(1234, (int)actual.Score);
        Assert.Equal(17, (int)actual.Level);
        Assert.Equal(2, actual.Marbles.Length);
        Assert.Equal(new[] { 1, 8, 5 }, new[] { actual.Marbles[1].Id, actual.Marbles[1].I, actual.Marbles[1].J });
        var undo = actual.Marbles[0].Undoes[0];
        Assert.Equal(new[] { 2, 1 }, new[] { undo.I, undo.J });
        Assert.True(undo.Position == expected.Marbles[0].Undoes[0].Position);
        Assert.True(undo.Rotation == expected.Marbles[0].Undoes[0].Rotation);
        // A null array has to come back as null, not as an empty array.
        Assert.Null(actual.Marbles[1].Undoes);
        Assert.Equal(new[] { 0, 1 }, actual.Undoes[0].MarbleIds);
        Assert.Equal(new[] { 3, 4 }, actual.Bought);
        Assert.Equal(1, actual.SelectedGround);
        Assert.Equal(2, actual.SelectedMarble);
        Assert.True(actual.Adv);
        Assert.True(actual.Comment);
        Assert.Equal(120, (int)actual.Cost);
        // A freshly read save must not report unsaved changes.
        Assert.False(actual.IsDirty);
    }

    [Fact]
    public void SaveGameRoundTripsThroughXml()
    {
        var save = MakeSave();
        // The element is turned into text and parsed again, so the test covers the XML text form
        // and not just an in-memory tree.
        string xml = new XmlSaveStream().Create("SaveGame", save).OuterXml;
        AssertSame(save, new XmlLoadStream().ReadSavable(XmlElement.Parse(xml), SaveGame.CreateSaveGame));
    }

    [Fact]
    public void SaveGameRoundTripsThroughBinary()
    {
        var save = MakeSave();
        var stream = new BinarySaveStream();
        stream.Write(save);
        // The reader works from the finished byte array, so field order has to match exactly
        // between Write and ReadSavable.
        AssertSame(save, new BinaryLoadStream(stream.ToArray()).ReadSavable(SaveGame.CreateSaveGame));
    }

    [Fact]
    public void MoveStructRoundTripsItsCells()
    {
        var move = new SaveGame.Move { Start = new SaveGame.Cell { I = 1, J = 2 }, End = new SaveGame.Cell { I = 1, J = 5 }, Target = new SaveGame.Cell { I = 1, J = 6 } };
        var xml = new XmlLoadStream().ReadSavable(XmlElement.Parse(new XmlSaveStream().Create("Move", move).OuterXml), SaveGame.Move.CreateMove);
        var stream = new BinarySaveStream();
        stream.Write(move);
        var binary = new BinaryLoadStream(stream.ToArray()).ReadSavable(SaveGame.Move.CreateMove);
        // Both decoded copies must hold the same six coordinates: start 1,2, end 1,5, target 1,6.
        foreach (var m in new[] { xml, binary })
        {
            Assert.Equal(new[] { 1, 2, 1, 5, 1, 6 }, new[] { m.Start.I, m.Start.J, m.End.I, m.End.J, m.Target.I, m.Target.J });
        }
    }

    [Fact]
    public void InterstitialDataRoundTripsThroughXml()
    {
        var data = new InterstitialData
        {
            Games = new[]
            {
                new InterstitialData.Game
                {
                    Name = "Marbles", Id = "g1", UsePriorityAsChance = true,
                    Services = new[] { new InterstitialData.Service { Name = "Video", Priority = 3, CacheEnable = false } },
                    Zones = new[] { new InterstitialData.Zone { Name = "Hint", MaxDaily = 5, IsEnable = true } },
                },
                new InterstitialData.Game { Name = "Other" },
            }
        };
        string xml = new XmlSaveStream().Create("Ads", data).OuterXml;
        var back = new XmlLoadStream().ReadSavable(XmlElement.Parse(xml), InterstitialData.CreateInterstitialData);
        var game = back.Games[0];
        Assert.Equal(new[] { "Marbles", "g1", "Video", "Hint" }, new[] { game.Name, game.Id, game.Services[0].Name, game.Zones[0].Name });
        Assert.True(game.UsePriorityAsChance);
        Assert.Equal(3, game.Services[0].Priority);
        Assert.False(game.Services[0].CacheEnable);
        Assert.Equal(5, game.Zones[0].MaxDaily);
        Assert.True(game.Zones[0].IsEnable);
        Assert.Equal("Other", back.Games[1].Name);
        Assert.Null(back.Games[1].Services);
    }
}

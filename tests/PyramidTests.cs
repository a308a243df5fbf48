// Issue 9: the pyramid.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Draws a ten to open the pyramid, then plays the fifteen slots through Play, which clicks each
/// slot, answers the colour question and checks that the card turned up. The tests check the
/// layout, that only the player in turn can pick, and what the wrong guesses cost.
/// </summary>
public class PyramidTests
{
    /// <summary>Plays the pyramid card by card, guessing wrong on the slots given.</summary>
    static void Play(Driver d, params int[] wrong)
    {
        for (var slot = 1; slot <= 15; slot++)
        {
            var card = Object.FindObjectsOfType<PyramidCardLogic>().First(c => c.getPosition() == slot).GetComponent<Selectable>();
            d.Click("PyramidSlot" + slot);
            Assert.True(Game.Shown("ColourWindow"));
            var red = card.suit == "H" || card.suit == "D";
            // Picks the true colour unless the slot is listed in wrong: for a red card on a wrong
            // slot, true != true gives false and Black is clicked.
            d.Click(red != wrong.Contains(slot) ? "Red" : "Black");
            Assert.True(card.faceUp);
            d.Wait(0.5f);
        }
    }

    [Fact]
    public void WrongColoursCostTheirRowsDrinks()
    {
        var d = Game.Started("Bob");
        Game.Draw(d, "H10");
        var cards = Object.FindObjectsOfType<PyramidCardLogic>();
        Assert.Equal(15, cards.Length);
        Assert.All(cards, c => Assert.False(c.GetComponent<Selectable>().faceUp));
        Assert.Equal(new[] { 5, 4, 3, 2, 1 }, cards.GroupBy(c => c.transform.position.y).OrderBy(g => g.Key).Select(g => g.Count()));
        // Slot 3 lies in the first row of five, costing 1, and slot 15 stands alone in the top
        // row, costing 5, so the total is 6.
        Play(d, 15, 3);
        Assert.Equal("Alice has cleared the Pyramid and was rewarded with 6 drinks.", Game.Text("AnnouncementText"));
        Assert.Equal("Alice played the Pyramid for 6", Game.Text("EventLog"));
        Assert.Equal(6, Game.Stats("Alice").totalDrinks);
        Assert.All(Object.FindObjectsOfType<PyramidCardLogic>(), c => Assert.Equal(45f, c.transform.position.y, 3));
    }

    [Fact]
    public void EachRowCostsMoreUpToFiveAndOnlyThePlayerInTurnPicks()
    {
        var d = Game.Started("Bob");
        Game.Draw(d, "D10");
        var first = Object.FindObjectsOfType<PyramidCardLogic>().First(c => c.getPosition() == 1);
        // Bob is not in turn, so his pick and his colour choice turn no card up.
        d.Send("Bob", "CmdSelectCard", first.GetComponent<Mirror.NetworkIdentity>().netId.ToString(), "1");
        d.Send("Bob", "CmdMakePyramidChoice", "true");
        Assert.DoesNotContain(Object.FindObjectsOfType<PyramidCardLogic>(), c => c.GetComponent<Selectable>().faceUp);
        // With every slot wrong the rows cost 5×1 + 4×2 + 3×3 + 2×4 + 1×5 = 35.
        Play(d, Enumerable.Range(1, 15).ToArray());
        Assert.Equal("Alice earned 35 drinks. R.I.P.", Game.Text("AnnouncementText"));

        Game.TheLobby().playerTurn = 0;
        Game.Draw(d, "S10");
        // Slot 6 is the first card of the second row, so one wrong guess there costs 2.
        Play(d, 6);
        Assert.Equal("Alice got through with 2 drinks. Lucky bastard!", Game.Text("AnnouncementText"));
    }
}

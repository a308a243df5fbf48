// Issue 7: categories.
using UnityEngine;
using Xunit;

public class CategoryTests
{
    /// <summary>
    /// Shared opening: drawing C6 makes the header ask for a category, and sending one shows it
    /// with the timer at 19 before the test goes on.
    /// </summary>
    static Driver Named(string category, params string[] others)
    {
        var d = Game.Started(others);
        Game.Draw(d, "C6");
        Assert.Equal("Choose a category", Game.Text("Header"));
        d.Type("EventInput", category);
        d.Click("Send");
        Assert.Equal("Category: " + category, Game.Text("Header"));
        Assert.Equal("19", Game.Text("Timer"));
        return d;
    }

    [Fact]
    public void AnswersGoRoundAndABustWithAMajorityMakesTheLastAnswererDrink()
    {
        var d = Named("Fruits", "Bob", "Carol");
        d.Type("EventInput", "apple");
        d.Click("Send");
        // Sending clears the answer field; includeInactive finds the field even if its object is
        // hidden.
        Assert.Equal("", Driver.Find("EventCanvas").GetComponentInChildren<UnityEngine.UI.InputField>(true).text);
        d.Send("Bob", "CmdGiveAnswer", "Banana");
        Assert.Equal("Waiting for Carol to answer. \r\nCategory: Fruits \r\nLast answer was: Banana", Game.Text("AnnouncementText"));
        // Bust votes: Agree plus Carol's true against Bob's false is two of three, a majority, so
        // Bob, the last answerer, drinks 3.
        d.Click("Bust");
        Assert.Equal("Answers: apple, Banana\nLast answer: Banana by Bob\nAgree with the bust?", Game.Text("Header"));
        d.Click("Agree");
        d.Send("Bob", "CmdBustAgree", "false");
        d.Send("Carol", "CmdBustAgree", "true");
        Assert.Equal("Bob could not keep it up and gets to drink 3", Game.Text("AnnouncementText"));
        Assert.Equal("Bob lost in the categories and had to drink 3", Game.Text("EventLog"));
    }

    [Fact]
    public void OthersWaitForTheCategoryAndARepeatedAnswerOrRunningOutOfTimeLoses()
    {
        var d = Game.Started("Bob");
        // Turn index 1 hands the draw to Bob, so the local player only waits for his category and
        // answer.
        Game.TheLobby().playerTurn = 1;
        Game.Draw(d, "C6");
        Assert.Equal("Waiting for Bob to choose a category", Game.Text("AnnouncementText"));
        d.Send("Bob", "CmdChooseCategory", "Fruits");
        Assert.Equal("Bob has chosen the category Fruits", Game.Text("AnnouncementText"));
        d.Send("Bob", "CmdGiveAnswer", "Apple");
        Assert.Equal("Category: Fruits\nLast answer: Apple", Game.Text("Header"));
        // Padding and different case still count as a repeat of Apple.
        d.Type("EventInput", " apple ");
        d.Click("Send");
        Assert.StartsWith("Alice could not keep it up", Game.Text("AnnouncementText"));

        Game.TheLobby().playerTurn = 0;
        Game.Draw(d, "H6");
        d.Type("EventInput", "Cars");
        d.Click("Send");
        // 20.1 seconds outlasts the timer; two losses of 3 give 6 drinks.
        d.Wait(20.1f);
        Assert.StartsWith("Alice could not keep it up", Game.Text("AnnouncementText"));
        Assert.Equal(6, Game.Stats("Alice").totalDrinks);
    }

    [Fact]
    public void AHalfAgreeingBustIsVotedAgainThenACoinDecidesAndFewerMakeTheBusterDrink()
    {
        var d = Named("Cars", "Bob");
        d.Type("EventInput", "Volvo");
        d.Click("Send");
        d.Send("Bob", "CmdBustPlayer");
        // One agree and one disagree is exactly half, so the vote is asked again; a second tie
        // leaves the loser to a coin, either player.
        d.Click("Agree");
        d.Send("Bob", "CmdBustAgree", "false");
        Assert.Equal("Agree with the bust?", Game.Text("Header").Split('\n')[2]);
        d.Click("Agree");
        d.Send("Bob", "CmdBustAgree", "false");
        Assert.Matches("^(Alice|Bob) could not keep it up", Game.Text("AnnouncementText"));

        Game.TheLobby().playerTurn = 0;
        Game.Draw(d, "D6");
        d.Type("EventInput", "Trees");
        d.Click("Send");
        d.Type("EventInput", "Oak");
        d.Click("Send");
        d.Send("Bob", "CmdBustPlayer");
        // No one agrees, fewer than half, so the buster drinks.
        d.Click("Disagree");
        d.Send("Bob", "CmdBustAgree", "false");
        Assert.StartsWith("Bob could not keep it up", Game.Text("AnnouncementText"));
    }

    [Fact]
    public void AnEmptyAnswerIsRefusedAndANewRoundTakesAnEarlierAnswer()
    {
        // Tests the component alone: a blank answer is refused, and ClearAnswers lets an earlier
        // answer count again.
        var categories = new GameObject("Categories").AddComponent<Categories>();
        Assert.False(categories.RegisterAnswer("  "));
        Assert.True(categories.RegisterAnswer("Kiwi"));
        categories.ClearAnswers();
        Assert.True(categories.RegisterAnswer("Kiwi"));
    }
}

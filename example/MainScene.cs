// The online scene, MainScene: the lobby, the table, the windows and the race and pyramid areas,
// with the prefabs that Spawner, TheLadyScript, HorseRace, Pyramid, Waterfall and ViewManager make.
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildMainScene()
    {
        var cardBack = new Sprite("CardBack");
        var tableFaces = CardFaces("Face");
        BuildLobby();

        // ---- the table ----
        Add<Camera>(Obj("Main Camera")).tag = "MainCamera";
        var sceneMgrObject = Obj("SceneMgr");
        var sceneMgr = Add<SceneMgr>(sceneMgrObject);
        sceneMgr.cardFaces = tableFaces;
        var basicUI = Obj("BasicUI").transform;
        var deal = Btn("DealButton", basicUI, "Deal cards", sceneMgr.onDealCardsButtonClicked);
        Set(sceneMgr, "dealCardsButton", deal.gameObject);
        Obj("Deck").transform.position = new Vector3(-31.5f, 19.5f, 0);
        Obj("DiscardPile").transform.position = new Vector3(-27.05f, 19.54f, 0);

        var tableCard = Engine.Prefab("Card", () => Card("Card", "Card", cardBack, typeof(updateSprite), typeof(DragNDrop)));
        var spawner = Add<Spawner>(Networked("Spawner"));
        spawner.theLadyPrefab = Engine.Prefab("TheLady", () =>
        {
            var lady = Networked("TheLady");
            Add<TheLadyScript>(lady).cardPrefab = tableCard;
            return lady;
        });
        var raceCard = Engine.Prefab("RaceCard", () => Card("RaceCard", "RaceCard", cardBack, typeof(HorseCardRenderer), typeof(UserInput)));
        var raceFaces = CardFaces("RaceFace");
        spawner.horseRacePrefab = Engine.Prefab("HorseRace", () =>
        {
            var race = Networked("HorseRace");
            var horseRace = Add<HorseRace>(race);
            horseRace.cardPrefab = raceCard;
            horseRace.cardFaces = raceFaces;
            return race;
        });

        Add<EventHandler>(Networked("EventHandler"));
        Add<Announcements>(Networked("Announcements"));
        Add<Categories>(Obj("Categories"));
        Add<Statistics>(Obj("Statistics"));

        // ---- the windows ----
        var kingRules = Obj("KingRulesWindow", basicUI, false);
        for (var i = 1; i <= 6; i++) Label("KingRules" + i, kingRules.transform);
        Set(Add<KingRuleManager>(Obj("KingRuleManager")), "_kingRulesWindow", kingRules);
        var basicRules = Obj("BasicRulesWindow", basicUI, false);
        Label("BasicRulesText", basicRules.transform, "A: give 3, 2: drink 3, 3: 1-2-3, 4: slapper, 5: give or drink 5, 6: categories, 7: waterfall, 8: slapper card, 9: race, 10: pyramid, J: voting, Q: Lady, K: a new rule");
        var snitching = Obj("SnitchingWindow", basicUI, false);
        BuildViewManager(snitching.transform);
        var uiButtons = Add<UIButtons>(basicUI.gameObject);
        var snitchButton = Add<SnitchingButton>(Obj("SnitchingButton", basicUI));
        var closeKingRules = Btn("CloseKingRulesButton", kingRules.transform, "Close King rules", uiButtons.CloseKingRules);
        Btn("CloseBasicRulesButton", basicRules.transform, "Close basic rules", uiButtons.CloseBasicRules);
        foreach (var target in new Component[] { uiButtons, snitchButton })
        {
            Set(target, "_kingRulesWindow", kingRules);
            Set(target, "_snitchingWindow", snitching);
            Set(target, "_closeKingRulesButton", closeKingRules.gameObject);
            Set(target, "_basicRulesWindow", basicRules);
        }
        Btn("KingRulesButton", basicUI, "King rules", uiButtons.OpenKingRules);
        Btn("BasicRulesButton", basicUI, "Basic rules", uiButtons.OpenBasicRules);
        Btn("SnitchButton", basicUI, "Snitch", uiButtons.OpenSnitchWindow);
        Btn("CloseSnitchingButton", snitching.transform, "Close snitching", snitchButton.CloseSnitchWindow);
        Btn("ResetButton", basicUI, "Reset", uiButtons.ResetScene);

        // ---- the slapper ----
        var slapper = Obj("Slapper", basicUI);
        var slapperButton = Add<SlapperButton>(slapper);
        var dimmer = Obj("SlapperDimmer", slapper.transform, false);
        var slap = Btn("SlapButton", slapper.transform, "Slap!", slapperButton.OnButtonSlap, false);
        Add<RectTransform>(slap.gameObject);
        Set(slapperButton, "slapperButton", slap.gameObject);
        Set(slapperButton, "slapperDimmer", dimmer);

        // ---- the waterfall ----
        var waterfallObject = Obj("Waterfall", basicUI);
        var waterfall = Add<Waterfall>(waterfallObject);
        var waterfallWindow = Obj("WaterfallWindow", waterfallObject.transform, false);
        Set(waterfall, "waterfallWindow", waterfallWindow);
        Set(waterfall, "playerItemPrefab", Engine.Prefab("WaterfallRow", () =>
        {
            var row = Obj("WaterfallRow");
            Label("Name", row.transform);
            Add<Image>(Obj("Mark", row.transform));
            return row;
        }));
        Set(waterfall, "startButton", Btn("WaterfallStart", waterfallWindow.transform, "Start waterfall", waterfall.onStartWaterfall, false).gameObject);
        Set(waterfall, "cancelButton", Btn("WaterfallCancel", waterfallWindow.transform, "Cancel waterfall", waterfall.onCountdownCanceled, false).gameObject);
        Set(waterfall, "stopButton", Btn("WaterfallStop", waterfallWindow.transform, "Stop drinking", waterfall.onStopDrinking, false).gameObject);
        Set(waterfall, "statusText", Label("WaterfallStatus", waterfallWindow.transform).gameObject);
        var drinkTimer = Label("DrinkTimer", waterfallWindow.transform);
        drinkTimer.gameObject.SetActive(false);
        Set(waterfall, "drinkTimer", drinkTimer.gameObject);
        Set(waterfall, "DONE", new Sprite("DONE"));

        // ---- the race ----
        Add<Camera>(Obj("RaceCamera")).enabled = false;
        var suits = new[] { "Hearts", "Spades", "Diamonds", "Clubs" };
        for (var i = 0; i < suits.Length; i++)
        {
            var ace = Obj("AceOf" + suits[i]);
            ace.transform.position = new Vector3(-92.9f, 24.4f + 2.5f * i, 0);
            Add<MoveAce>(ace);
        }
        Obj("RaceDeck").transform.position = new Vector3(-84.9f, 14.4f, 0);
        Obj("RaceDiscardPile").transform.position = new Vector3(-78.9f, 14.4f, 0);

        // ---- the pyramid ----
        var pyramid = Add<Pyramid>(Networked("Pyramid"));
        pyramid.pyramidCardPrefab = Engine.Prefab("PyramidCard", () => Card("PyramidCard", "PyramidCard", cardBack, typeof(updateSprite), typeof(PyramidCardLogic)));
        var choice = Obj("ColourWindow", basicUI, false);
        Label("ColourText", choice.transform, "Red or black?");
        Btn("RedButton", choice.transform, "Red", pyramid.ChooseRed);
        Btn("BlackButton", choice.transform, "Black", pyramid.ChooseBlack);
        Set(pyramid, "choiceWindow", choice);
        var slot = 1;
        for (var row = 0; row < 5; row++)
            for (var i = 0; i < 5 - row; i++)
                Obj("PyramidSlot" + slot++).transform.position = new Vector3(-90f + (i - (4 - row) / 2f) * 3f, 30f + row * 3f, 0);
    }

    static GameObject Networked(string name)
    {
        var go = Obj(name);
        Add<NetworkIdentity>(go);
        return go;
    }

    /// <summary>A card: tag, NetworkIdentity, Selectable, SpriteRenderer, its face renderer and input, Collider2D.</summary>
    static GameObject Card(string name, string tag, Sprite back, params System.Type[] parts)
    {
        var card = Networked(name);
        card.tag = tag;
        Add<Selectable>(card);
        Add<SpriteRenderer>(card);
        foreach (var part in parts) card.AddComponent(part);
        if (card.GetComponent<updateSprite>() is updateSprite face) face.cardBack = back;
        if (card.GetComponent<HorseCardRenderer>() is HorseCardRenderer raceFace) raceFace.cardBack = back;
        Add<Collider2D>(card);
        return card;
    }

    static void BuildLobby()
    {
        var lobbyObject = Networked("UILobby");
        var lobby = Add<UILobby>(lobbyObject);
        var panel = Obj("LobbyPanel", lobbyObject.transform);
        lobby.portraitList = Sprites("Portrait", 6);
        lobby.ladyPortraits = Sprites("LadyPortrait", 6);
        var blank = new Sprite("NoPortrait");
        var cards = new LobbyPlayerCard[6];
        for (var i = 0; i < 6; i++)
        {
            var cardObject = Obj("LobbyCard" + (i + 1), panel.transform);
            Add<Image>(cardObject).sprite = blank;
            var name = Label("Name", cardObject.transform, "Waiting..");
            var card = cards[i] = Add<LobbyPlayerCard>(cardObject);
            Btn("Edit", cardObject.transform, "Edit", card.EditPortrait);
            Btn("Next", cardObject.transform, "Next", card.NextPortrait);
            Btn("Previous", cardObject.transform, "Previous", card.PreviousPortrait);
            Btn("Select", cardObject.transform, "Select", card.SelectPortrait);
            Label("ReservedText", Obj("ReservedOverlay", cardObject.transform).transform, "Reserved");
            Label("ReadyText", Obj("ReadyOverlay", cardObject.transform).transform, "Ready");
            Set(card, "playerBackground", cardObject);
            Set(card, "playerNameText", name.gameObject);
            card.defaultSprite = blank;
        }
        Set(lobby, "lobbyPlayerCards", cards);
        Set(lobby, "readyButton", Btn("ReadyButton", panel.transform, "Ready", lobby.ToggleReady));
        var start = Btn("StartButton", panel.transform, "Start game", lobby.StartGame);
        start.interactable = false;
        Set(lobby, "startGameButton", start);
        Set(lobby, "quitGameButton", Btn("QuitButton", lobbyObject.transform, "Quit", lobby.Disconnect, false));
        Btn("LobbyQuitButton", panel.transform, "Quit", lobby.Disconnect);
        Set(lobby, "LadyCountField", Field("LadyCountField", panel.transform));
        var loading = Obj("LoadingScreen", lobbyObject.transform, false);
        Add<LoadingScreen>(loading);
        Label("LoadingText", loading.transform, "Loading...");
        Set(lobby, "loadingScreen", loading);
    }

    static void BuildViewManager(Transform snitching)
    {
        var view = Add<ViewManager>(Obj("ViewManager"));
        var canvas = Obj("EventCanvas");
        view.eventCanvas = canvas;

        var announcement = Obj("AnnouncementWindow", null, false);
        Set(view, "announcementWindow", announcement);
        Set(view, "announcementText", Label("AnnouncementText", announcement.transform));
        Set(view, "bustButton", Btn("BustButton", announcement.transform, "Bust", view.Bust, false).gameObject);
        Btn("CloseAnnouncementButton", announcement.transform, "Close", view.CloseAnnouncement);

        var window = Obj("SelectPlayerWindow", canvas.transform, false);
        Set(view, "eventWindow", window);
        Set(view, "headerText", Label("Header", window.transform));
        Add<eventWindowRender>(window);
        Set(view, "playerList", Obj("PlayerList", window.transform).transform);
        var input = Field("EventInput", window.transform);
        Add<InputHelper>(input.gameObject).field = input;
        Set(view, "inputField", input);
        Set(view, "sendButton", Btn("SendButton", window.transform, "Send", view.SendText).gameObject);
        Set(view, "agreeButton", Btn("AgreeButton", window.transform, "Agree", view.Agree).gameObject);
        Set(view, "disagreeButton", Btn("DisagreeButton", window.transform, "Disagree", view.Disagree).gameObject);
        Set(view, "closeButton", Btn("OkButton", window.transform, "OK", view.HideWindow).gameObject);
        Set(view, "playerButtonPrefab", Engine.Prefab("PlayerButton", () =>
        {
            var button = Obj("PlayerButton");
            Add<Button>(button);
            Add<playerSelectButton>(button);
            Label("Text", button.transform);
            return button;
        }));
        var timer = Label("Timer", canvas.transform);
        timer.gameObject.SetActive(false);
        Set(view, "timerText", timer);

        var bets = Obj("RaceVoteWindow", canvas.transform, false);
        view.raceVoteWindow = bets;
        foreach (var (suit, label) in new[] { ("H", "Hearts"), ("S", "Spades"), ("D", "Diamonds"), ("C", "Clubs") })
            Btn("Bet" + label, bets.transform, label, () => view.PlaceBet(suit));

        Set(view, "eventLogText", Label("EventLog", Obj("EventLogWindow").transform));
        var gameOver = Obj("GameOverWindow", null, false);
        Set(view, "gameOverWindow", gameOver);
        Set(view, "gameOverText", Label("GameOverText", gameOver.transform));

        Set(view, "snitchPlayerList", Obj("SnitchTargets", snitching).transform);
        Set(view, "snitchRuleField", Field("SnitchRule", snitching));
        Set(view, "snitchTimesField", Field("SnitchTimes", snitching));
        Btn("SendSnitchButton", snitching, "Snitch!", view.SendSnitch);
    }
}

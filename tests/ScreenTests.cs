/*
 * Tests for the pause menu, language switching, the tutorial and the assistant's message queue.
 * The game's speed is read from Time.timeScale, which the pause menu and the tutorial slow and
 * restore.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void PauseOpensOnlyWhenNoWindowIsOpen()
    {
        // With the ads window open, the pause request is ignored and the game keeps full speed.
        Play play = new Play().SkipAssistant().Do("UIController OpenWindow adsWindow").Do("UIController OpenPauseMenu");
        Assert.False(UIController.instance.pauseWindow.activeSelf);
        Assert.Equal(1, Time.timeScale);

        // Escape closes the open window, so the next pause request goes through and slows the game
        // to 0.05.
        play.Do("key Escape").Do("UIController OpenPauseMenu");
        Assert.False(AdsRewardUI.instance.adsWindow.activeSelf);
        Assert.True(UIController.instance.pauseWindow.activeSelf);
        Assert.Equal(0.05f, Time.timeScale);
        Assert.Equal("Музыка: вкл", UIController.instance.musicButtonText.text);

        play.Do("UIController ClosePauseMenu");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void LanguageSwitchReachesTextsFetchedAfterIt()
    {
        Play play = new Play().SkipAssistant().Do("UIController OpenPauseMenu");
        // The title Text is fetched once, before the switch, to show that an object already held
        // also gets the new language.
        Text title = UIController.instance.pauseWindow.transform.GetChild(0).GetComponent<Text>();
        Assert.Equal("Пауза", title.text);

        play.Do("UIController ChangeLanguage").Do("UIController ClosePauseMenu").Do("UIController OpenPauseMenu");
        Assert.Equal("English", UIController.instance.langButtonText.text);
        Assert.Equal("Pause", title.text);
        Assert.Equal("Music: on", UIController.instance.musicButtonText.text);
    }

    [Fact]
    public void CompletedTutorialDoesNotShowAgainEvenAfterRestart()
    {
        Play play = new Play().SkipAssistant();
        QuestPoint point = play.Point(QuestPoint.PointType.Momental);
        play.Tap(point);
        // The first tap on a Momental point opens the tutorial and nearly stops the game at 0.01
        // speed.
        Assert.True(TutorialController.instance.tutorialObj.activeSelf);
        Assert.Equal(0.01f, Time.timeScale);

        // Two steps through the images close the tutorial and restore full speed.
        play.Do("TutorialController ShowNextImage").Do("TutorialController ShowNextImage");
        Assert.False(TutorialController.instance.tutorialObj.activeSelf);
        Assert.Equal(1, Time.timeScale);
        play.Wait(0.5f).Tap(point).Wait(0.5f);
        Assert.False(TutorialController.instance.tutorialObj.activeSelf);

        // The tutorial stays closed after a restart, so its completion is read back from the save.
        play = play.Restart().SkipAssistant();
        play.Tap(play.Point(QuestPoint.PointType.Momental));
        Assert.False(TutorialController.instance.tutorialObj.activeSelf);
    }

    [Fact]
    public void AssistantCompletesTypingThenStepsThroughItsQueue()
    {
        // The assistant is not skipped here; one skip and a 0.3 second wait leave the next message
        // still being typed.
        Play play = new Play().Do("AssistentUI SkipMessage").Wait(0.3f);
        Text text = AssistentUI.instance.textPlace;
        string second = LangController.instance.GetText("startStory2");
        Assert.NotEqual(second, text.text);

        // A skip during typing shows the whole text at once and keeps that message at the head of
        // the queue.
        play.Do("AssistentUI SkipMessage");
        Assert.Equal(second, text.text);
        Assert.Equal("startStory2", AssistentUI.instance.messages[0].messageText);

        // Two more skips, one for each message still queued, empty the queue, close the window and
        // stop the skip button from taking clicks.
        play.Do("AssistentUI SkipMessage").Wait(1).Do("AssistentUI SkipMessage").Wait(1);
        Assert.Empty(AssistentUI.instance.messages);
        Assert.False(UIController.instance.isOpen);
        Assert.False(AssistentUI.instance.skipButton.GetComponent<Image>().raycastTarget);
    }
}

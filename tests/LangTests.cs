using Xunit;

public class LangTests
{
    [Fact]
    public void LanguageSwitchChangesFetchedText()
    {
        new Play();
        Assert.Equal("Музыка: вкл", LangController.instance.GetText("musicOn"));
        LangController.instance.ChangeLang();
        Assert.Equal("Music: on", LangController.instance.GetText("musicOn"));
    }
}

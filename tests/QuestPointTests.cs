/*
 * Tests for tapping Momental quest points and for reward drop chances. The first three taps on a
 * point pay its stack price without costing energy. The fourth tap pays its mission prices, costs
 * 1 energy and removes the point.
 */
using Xunit;

public class QuestPointTests
{
    [Fact]
    public void MomentalPointPaysEachTapThenItsPriceOnTheLast()
    {
        Play play = new Play().SkipAssistant();
        QuestPoint point = play.Point(QuestPoint.PointType.Momental);
        // The per-tap payment is read before tapping, while the point still exists.
        int stackPay = point.stackPrice.priceCount;

        play.Tap(point).Tap(point).Tap(point);
        Assert.Equal(2500 + 3 * stackPay, Play.Stats.money);
        // Energy stays at its full 30 through the first three taps.
        Assert.Equal(30, Play.Stats.energy);

        play.Tap(point);
        Assert.Equal(2500 + 3 * stackPay + point.missionPrice[0].priceCount, Play.Stats.money);
        // The first mission price is money and the second is exp, as the new player starts with 0
        // exp.
        Assert.Equal(point.missionPrice[1].priceCount, Play.Player.exp);
        Assert.Equal(29, Play.Stats.energy);
        Assert.Equal(1, MissionController.instance.missions.Find(m => m.loadName == "DailyTap").progress);
        // Unity's == treats a destroyed object as null, so this shows the point was destroyed on
        // its last tap.
        Assert.True(point == null);
    }

    [Fact]
    public void TapWithTooLittleEnergyPaysNothingAndTellsThePlayer()
    {
        Play play = new Play().SkipAssistant();
        QuestPoint point = play.Point(QuestPoint.PointType.Momental);
        // With no energy, the tap pays nothing and leaves money at the starting 2500.
        Play.Stats.energy = 0;

        play.Tap(point);
        Assert.Equal(2500, Play.Stats.money);
        Assert.True(Play.Told("Нужно 1 энергии!"));
    }

    [Fact]
    public void SureRewardAlwaysDropsAndZeroChanceNever()
    {
        QuestPoint.Price sure = new QuestPoint.Price { chance = 100 };
        QuestPoint.Price never = new QuestPoint.Price { chance = 0 };
        // The drop is rolled 1000 times, so a chance of 100 must drop every time and a chance of 0
        // never.
        for (int i = 0; i < 1000; i++)
        {
            sure.CheckDrop();
            never.CheckDrop();
            Assert.True(sure.isDrop);
            Assert.False(never.isDrop);
        }
    }
}

/*
 * Checks ally handling on a fresh Play session: buying an ally box from the shop, selling an ally,
 * and evolving one by eating a duplicate. The asserts rely on the starting state of a new session,
 * such as 2500 money and one ally already owned.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AllyTests
{
    [Fact]
    public void AllyBoxFromTheShopAddsAnAlly()
    {
        Play play = new Play().SkipAssistant().Do("ItemStore BuySelected allySimple");
        Assert.Equal(2, Play.Stats.allAllies.Count);
        Assert.Contains(Play.Stats.allAllies[1].funName, new[] { "Knight", "Healer" });
        Assert.True(NewAllyWindow.instance.mainWindow.activeSelf);
        Assert.True(UIController.instance.alertCharWindow.activeSelf);
        play.Wait(6).Do("NewAllyWindow Close");
        Assert.False(NewAllyWindow.instance.mainWindow.activeSelf);
    }

    [Fact]
    public void SellingPaysAndReturnsEveryAccessory()
    {
        Play play = new Play().SkipAssistant();
        Play.Stats.AddAlly(Content.allies[0], false);
        play.Wait(0.5f);
        Ally knight = Play.Stats.allAllies[1];
        Play.Stats.currAlly = knight;
        // Three items go straight onto the knight, so the bag is empty before the sale.
        for (int i = 0; i < 3; i++)
        {
            Play.Bag.CreateItem(Content.firstItems[2]);
            knight.EquipItem(Play.Bag.lastItem);
        }
        Assert.Equal(3, knight.additionalItems.Count);
        Assert.Empty(Play.Bag.items);

        play.Do("UIController SellCurrAlly");
        // The sale must raise heroMoney to exactly the ally's cost, so this also relies on
        // heroMoney starting at 0.
        Assert.Equal(knight.allyCost, Play.Stats.heroMoney);
        Assert.Single(Play.Stats.allAllies);
        // Only non-null entries are counted, so the three accessories must come back as items
        // whatever empty entries the list holds.
        Assert.Equal(3, Play.Bag.items.Count(i => i != null));
    }

    [Fact]
    public void EvolutionRaisesStarsAndEatsTheFood()
    {
        Play play = new Play().SkipAssistant();
        Play.Stats.AddAlly(Content.allies[0], false);
        Play.Stats.AddAlly(Content.allies[0], false);
        play.Wait(0.5f);
        Play.Stats.currAlly = Play.Stats.allAllies[1];
        Ally kept = Play.Stats.currAlly;

        play.Do("UIController OpenEvolutionWindow");
        AllyCardUI food = UIController.instance.foodAllies.Single();
        food.Select();
        play.Do("UIController UpAllyStars");

        Assert.Equal(1, kept.stars);
        // 2500 starting money minus the 1500 the star upgrade costs.
        Assert.Equal(2500 - 1500, Play.Stats.money);
        Assert.Equal(2, Play.Stats.allAllies.Count);
        Assert.DoesNotContain(food.currAlly, Play.Stats.allAllies);
    }
}

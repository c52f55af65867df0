/*
 * Tests for getting, equipping, selling, upgrading, crafting and storing items, and for buying in
 * the shop. Each test starts a fresh game with the assistant skipped. It drives the game through
 * command strings sent by Play.Do, then checks state through the static Play.Stats, Play.Player
 * and Play.Bag accessors. Money checks count from the new game's 2500.
 */
using System.Linq;
using Xunit;

public class ItemTests
{
    [Fact]
    public void ItemBoxPutsAnItemWithRolledStatsInTheInventory()
    {
        Play play = new Play().SkipAssistant();
        // Asks for an item box of at least Rare type; the half-second wait lets the box open and
        // put its item in the bag before it is read.
        ProgressController.instance.GetItemPrice(ProgressController.LevelItemPrice.MinRareType.Rare);
        play.Wait(0.5f);

        Item item = Play.Bag.items.Single();
        Assert.InRange(item.rare, 2, 3);
        // An item carries one rolled stat per rarity step, so a rarity 3 item must have exactly 3
        // stats.
        Assert.Equal(item.rare, item.stats.Count);
        Assert.True(item.mainStat.count > 0);
        // The coloured name starts with a colour tag, so everything up to the first '>' is cut
        // off; what is left must begin with the localized text for key "rare" plus the rarity,
        // e.g. "rare2".
        Assert.StartsWith(LangController.instance.GetText("rare" + item.rare), item.GetColoredName().Substring(item.GetColoredName().IndexOf('>') + 1));
        Assert.True(UIController.instance.alertInventory.activeSelf);
    }

    /// <summary>A new item in the bag, opened in the item window from its inventory card.</summary>
    private static Play OpenNewItem(Item prefab)
    {
        Play play = new Play().SkipAssistant();
        Play.Bag.CreateItem(prefab);
        // The panel is opened and the inventory refreshed so the new item gets a card; the click
        // on the card at index 6 is what opens it in the item window.
        return play.Do("UIController OpenCharControlPanel").Do("UIController RefreshInventory").Do("ItemUI#6 OnPointerClick");
    }

    [Fact]
    public void EquippingChangesStatsAndUnequippingRestoresThem()
    {
        Play play = OpenNewItem(Content.firstItems[0]);
        // The attack is read before equipping so both checks compare against the unequipped value.
        float attack = Play.Player.attack;

        play.Do("ItemWindowUI EquipItem true");
        Assert.Same(Play.Bag.lastItem, Play.Player.weapon);
        Assert.Equal(attack + Play.Player.weapon.mainStat.count, Play.Player.attack);

        // The equipped weapon's card is at index 0, so clicking it reopens that item in the window
        // before unequipping.
        play.Do("ItemUI#0 OnPointerClick").Do("ItemWindowUI EquipItem false");
        Assert.Null(Play.Player.weapon);
        Assert.Equal(attack, Play.Player.attack);
        // Unequipping must put the item back in the bag once, not leave it out or add a copy.
        Assert.Single(Play.Bag.items);
    }

    [Fact]
    public void SellingPaysAndRemovesTheItem()
    {
        Play play = OpenNewItem(Content.firstItems[1]);
        Item item = Play.Bag.lastItem;

        play.Do("ItemWindowUI RemoveItem");
        // The sale pays the price plus 25 per rarity step plus one; e.g. price 100 at rarity 1
        // gives 2500 + 100 + 50 = 2650.
        Assert.Equal(2500 + item.price + 25 * (item.rare + 1), Play.Stats.money);
        Assert.Empty(Play.Bag.items);
        // Only items below rarity 2 give back one rare crystal when sold.
        Assert.Equal(item.rare < 2 ? 1 : 0, Play.Bag.rareCrystals);
    }

    [Fact]
    public void UpgradeRaisesLevelForMoneyUntilMoneyRunsOut()
    {
        Play play = new Play().SkipAssistant();
        Play.Bag.CreateItem(Content.firstItems[0]);
        ItemWindowUI.instance.currItem = Play.Bag.lastItem;
        // 40 covers one upgrade, which costs 30, and leaves 10, which is too little for the next
        // one.
        Play.Stats.money = 40;

        play.Do("ItemWindowUI UpgradeItem");
        Assert.Equal(1, Play.Bag.lastItem.level);
        Assert.Equal(10, Play.Stats.money);
        play.Do("ItemWindowUI UpgradeItem");
        Assert.Equal(1, Play.Bag.lastItem.level);
        Assert.Equal(10, Play.Stats.money);
        // The second attempt changes neither level nor money and only shows the refusal message.
        Assert.True(Play.Told("Недостаточно денег!"));
    }

    [Fact]
    public void CraftWithoutCrystalsMakesNothing()
    {
        Play play = new Play().SkipAssistant();
        // Four rare crystals are one short of a craft; nothing is spent and the daily craft
        // mission gains no progress.
        Play.Bag.rareCrystals = 4;
        play.Do("CraftUI ItemCraft Rare").Wait(0.5f);
        Assert.Empty(Play.Bag.items);
        Assert.Equal(4, Play.Bag.rareCrystals);
        Assert.Equal(0, MissionController.instance.missions.Find(m => m.loadName == "DailyCraft").progress);

        Play.Bag.epicCrystals = 5;
        play.Do("CraftUI ItemCraft Epic").Wait(0.5f);
        Assert.InRange(Play.Bag.items.Single().rare, 3, 4);
        // Five epic crystals make one item of rarity 3 or 4 and are all spent.
        Assert.Equal(0, Play.Bag.epicCrystals);

        // A high player level must not push the crafted rarity past 4.
        Play.Player.level = 50;
        Play.Bag.epicCrystals = 5;
        play.Do("CraftUI ItemCraft Epic").Wait(0.5f);
        Assert.InRange(Play.Bag.lastItem.rare, 3, 4);
    }

    [Fact]
    public void EmptySlotOpensNothingOnTapOrHold()
    {
        Play play = new Play().SkipAssistant().Do("UIController OpenCharControlPanel").Do("UIController OpenSpeedInventory");
        // A tap, then a half-second hold and release on the empty first slot, must open neither
        // the item nor its small info panel.
        play.Do("ItemUI#0 OnPointerClick").Do("ItemUI#0 OnPointerDown").Wait(0.5f).Do("ItemUI#0 OnPointerUp");
        Assert.Null(Play.Player.weapon);
        Assert.False(UIController.instance.playerEquipedItems[0].smallInfo.activeSelf);
    }

    [Fact]
    public void ShopPurchasePaysAndGrants()
    {
        Play play = new Play().SkipAssistant();
        play.Do("ItemStore BuySelected expChip").Do("ItemStore BuySelected moneyBoost");
        // The chip costs 500; the boost then costs more than the 2000 left, so it is refused and
        // its timer stays 0.
        Assert.Equal(2000, Play.Stats.money);
        Assert.Equal(1, Play.Bag.expChip);
        Assert.Equal(0, Play.Stats.doubleMoneyTime);
        Assert.True(Play.Told("Недостаточно для покупки"));
    }

    [Fact]
    public void StorageGrowsByFiveSlotsForMoney()
    {
        Play play = new Play().SkipAssistant();
        play.Do("AddStoragePlace OpenWindow true").Do("AddStoragePlace BuyMoney");
        // One purchase costs 2000 and raises the limit to 25; with 500 left, a second purchase is
        // refused and the limit stays the same.
        Assert.Equal(25, Play.Bag.maxItems);
        Assert.Equal(500, Play.Stats.money);
        play.Do("AddStoragePlace OpenWindow true").Do("AddStoragePlace BuyMoney");
        Assert.Equal(25, Play.Bag.maxItems);
        Assert.True(Play.Told("Недостаточно денег!"));
    }
}

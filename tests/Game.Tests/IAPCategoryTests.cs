using System.Collections;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>IAPCategoryController: a category row of the purchase menu and the item rows it owns.</summary>
public class IAPCategoryTests : FrameLoopTest
{
    /// <summary>
    /// The same shape as an IAP data entry: name, description and an int cost.
    /// </summary>
    static Hashtable Item(string name, string description, int cost)
    {
        Hashtable item = new Hashtable();
        item["name"] = name;
        item["description"] = description;
        item["cost"] = cost;
        return item;
    }

    [Fact]
    public void CategoryBuildsItsItemRowsHiddenShowsThemAndReplacesThemOnRebuild()
    {
        GameObject itemPrefab = Player.CreatePrefab("IAPItem");
        GameObject itemText = new GameObject("Name");
        itemText.transform.parent = itemPrefab.transform;
        IAPItemController itemRow = itemPrefab.AddComponent<IAPItemController>();
        Inspector.Set(itemRow, "_textMesh", itemText.AddComponent<TextMesh>());
        GameObject categoryPrefab = Player.CreatePrefab("IAPCategory");
        GameObject categoryText = new GameObject("Title");
        categoryText.transform.parent = categoryPrefab.transform;
        IAPCategoryController categoryRow = categoryPrefab.AddComponent<IAPCategoryController>();
        // Rows are built at _hideX (2000) and moved to _showX (10) by ShowItems. Each row is 48
        // high.
        Inspector.Set(categoryRow, "_height", 48f);
        Inspector.Set(categoryRow, "_showX", 10f);
        Inspector.Set(categoryRow, "_hideX", 2000f);
        Inspector.Set(categoryRow, "_itemPrefab", itemPrefab);
        Inspector.Set(categoryRow, "_textMesh", categoryText.AddComponent<TextMesh>());

        IAPCategoryController category = (Object.Instantiate(categoryPrefab) as GameObject).GetComponent<IAPCategoryController>();
        category.SetName("Gas");
        category.CreateItemsFromJSONArrayList(new ArrayList { Item("Tank", "100 gas", 99), Item("Barrel", "500 gas", 399) });

        Assert.Equal(48f, category.Height);
        Assert.Equal("Gas", category.GetComponentInChildren<TextMesh>().text);
        Assert.Equal(2, category.Items.Length);
        Assert.Equal("Barrel", category.Items[1].Data.Name);
        Assert.Equal(399, category.Items[1].Data.Cost);
        Assert.Equal("Tank", category.Items[0].GetComponentInChildren<TextMesh>().text);
        // New rows start hidden.
        Assert.All(category.Items, row => Assert.Equal(2000f, row.transform.position.x));

        category.ShowItems();
        Assert.All(category.Items, row => Assert.Equal(10f, row.transform.position.x));

        IAPItemController[] oldRows = category.Items;
        category.CreateItemsFromArray(new[] { new IAPItemController.ItemData("Crate", "50 gems", 199) });
        // Object.Destroy only takes effect at the end of the frame. After that, the old rows
        // compare equal to null.
        Player.RunFrame();

        Assert.All(oldRows, row => Assert.True(row == null));
        Assert.Single(category.Items);
        Assert.Equal(2000f, category.Items[0].transform.position.x);
        // Rows are filled in on their instances, so the prefab's own text stays empty.
        Assert.Equal(string.Empty, itemText.GetComponent<TextMesh>().text);
    }
}

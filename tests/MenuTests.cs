/*
 * Drives the two menu handlers through Host the way the file browser would: store a target list in
 * the registry, ask for the menu, then click an item. ContextMenu.TalvaLix reads ContextMenu and
 * ExePath, while talvalix.TalvaLix reads talvalix and exe_path. They differ in which selected path
 * they post, how a missing list is shown, and the arguments they start the program with. Every
 * class is in the shared collection because the tests rewrite the same registry values and bind
 * port 20807.
 */
using System.Windows.Forms;
using Library;
using Xunit;

[Collection("registry and port 20807")]
public class CurrentMenuTests {
    [Fact]
    public void FlyoutListsTheStoredTargets() {
        RegistryDir.Set("ContextMenu", Host.Targets);
        var flyout = Host.Flyout(new ContextMenu.TalvaLix(), "/tmp/a");
        Assert.Equal("Mitanix", flyout.Text);
        Assert.NotNull(flyout.Image);
        var items = flyout.DropDownItems;
        Assert.Equal(3, items.Count);
        Assert.Equal("Phone", items[0].Text);
        Assert.NotNull(items[0].Image);
        Assert.IsType<ToolStripSeparator>(items[1]);
        Assert.Equal("Laptop", items[2].Text);
        Assert.Null(items[2].Image);
    }

    [Fact]
    public void NoStoredListGivesAnEmptyFlyoutAndABadOneNoFlyout() {
        RegistryDir.Delete("ContextMenu");
        Assert.Empty(Host.Flyout(new ContextMenu.TalvaLix(), "/tmp/a").DropDownItems);
        // An object instead of an array, and an array holding a number, are both rejected, and
        // ShowMenu then returns a menu with no items at all.
        foreach (var bad in new[] { "{\"name\":\"Phone\"}", "[1]" }) {
            RegistryDir.Set("ContextMenu", bad);
            Assert.Empty(new ContextMenu.TalvaLix().ShowMenu(new[] { "/tmp/a" }).Items);
        }
    }

    [Fact]
    public void ClicksPostTheFirstSelectedPathToTheApp() {
        RegistryDir.Set("ContextMenu", Host.Targets);
        // Index 2 is Laptop, after Phone and the separator. Three clicks show that each click
        // posts again, and only the first of the two selected paths is sent.
        var laptop = Host.Flyout(new ContextMenu.TalvaLix(), "/tmp/first", "/tmp/second").DropDownItems[2];
        foreach (var post in Host.ClickWhileListening(laptop, 3)) {
            Assert.Equal("{\"file\":\"/tmp/first\",\"target_iden\":\"l\"}", post[0]);
        }
    }

    [Fact]
    public void ClickWithNothingListeningStartsTheStoredProgram() {
        RegistryDir.Set("ContextMenu", Host.Targets);
        // The path holds spaces, quotes and a trailing backslash, which checks that the started
        // program receives it as one unchanged argument.
        var path = "/tmp/a \"quoted\" name\\";
        var laptop = Host.Flyout(new ContextMenu.TalvaLix(), path).DropDownItems[2];
        Assert.Equal(new[] { "-target_iden", "l", "-file", path }, Host.ClickWithNothingListening(laptop, "ExePath"));
    }
}

[Collection("registry and port 20807")]
public class OlderMenuTests {
    [Fact]
    public void FlyoutListsTheStoredTargetsAndSkipsAnUnreadableImage() {
        // Laptop gets an image64 value that is not valid base64. The item must still be listed,
        // just without an image.
        RegistryDir.Set("talvalix", Host.Targets.Replace("{\"name\":\"Laptop\"", "{\"name\":\"Laptop\",\"image64\":\"bad\""));
        var items = Host.Flyout(new talvalix.TalvaLix(), "/tmp/a").DropDownItems;
        Assert.Equal(3, items.Count);
        Assert.NotNull(items[0].Image);
        Assert.IsType<ToolStripSeparator>(items[1]);
        Assert.Equal("Laptop", items[2].Text);
        Assert.Null(items[2].Image);
    }

    [Fact]
    public void NoValueOrABadOneGivesNoFlyout() {
        RegistryDir.Delete("talvalix");
        Assert.Empty(new talvalix.TalvaLix().ShowMenu(new[] { "/tmp/a" }).Items);
        RegistryDir.Set("talvalix", "not json");
        Assert.Empty(new talvalix.TalvaLix().ShowMenu(new[] { "/tmp/a" }).Items);
    }

    [Fact]
    public void ClicksPostTheLastSelectedPathAsTalvalix() {
        RegistryDir.Set("talvalix", Host.Targets);
        var laptop = Host.Flyout(new talvalix.TalvaLix(), "/tmp/first", "/tmp/last").DropDownItems[2];
        // Unlike the current handler, this one sends the last selected path and sets talvalix as
        // the user agent.
        foreach (var post in Host.ClickWhileListening(laptop, 3)) {
            Assert.Equal("{\"file\":\"/tmp/last\",\"target_iden\":\"l\"}", post[0]);
            Assert.Equal("talvalix", post[1]);
        }
    }

    [Fact]
    public void ClickWithNothingListeningStartsTheStoredProgram() {
        RegistryDir.Set("talvalix", Host.Targets);
        var laptop = Host.Flyout(new talvalix.TalvaLix(), "/tmp/a b").DropDownItems[2];
        // This handler takes its program from exe_path and passes double-dash options, where the
        // current handler uses ExePath and single-dash options.
        Assert.Equal(new[] { "--iden", "l", "--file", "/tmp/a b" }, Host.ClickWithNothingListening(laptop, "exe_path"));
    }
}

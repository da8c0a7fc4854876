// J1 start-up and title, J36 network errors.
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleShowsItsButtonsAfterTextsAndRewardsAreFetched()
        {
            using var h = new Harness().Boot();
            var tree = h.Tree();
            Assert.Contains("ui_opg1", tree);
            foreach (var bt in new[] { "opbt0", "opbt1", "opbt2", "opbt3", "opbt4" }) Assert.Contains(bt, tree);
            Assert.Contains("v1.6", tree);
            Assert.Single(h.Posted("getaf.php"));
            Assert.NotEmpty(h.Posted("getreward.php"));
            h.NoErrors();
        }
    }
}

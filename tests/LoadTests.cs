using System.Linq;
using VbeHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VBAIndenter.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadingAddsTheMenuAndUnloadingLeavesTheMenuBarAsItWas()
        {
            var editor = Program.Build();
            var menuBar = (Bar)editor.Bars.ActiveMenuBar;
            var addIn = Program.Load(editor);
            var popup = Assert.IsType<BarPopup>(Assert.Single(menuBar.Items));
            Assert.Equal("VBAIndenter", popup.Caption);
            Assert.Equal(new[] { "Indent Procedure", "Indent Module", "Indent Project", "Arrange Blank Lines", "Check API Declaration", "Convert to PtrSafe", "Convert to PtrSafe (fix original)", "API Viewer" }, popup.Bar.Items.Select(c => c.Caption));
            Assert.All(popup.Bar.Items, c => Assert.Single(c.ClickEvents.Point.Sinks<object>()));
            Assert.Single(((Projects)editor.VBProjects).Point.Sinks<object>());
            Assert.True(Program.ActiveComServer().IsActive());
            Assert.Same(editor.Bars["Tools"], VbaApi.CommandBarManager.Instance.FindOrAddBar("Tools"));
            Assert.Equal(4, editor.Bars.Items.Count);
            Program.Unload(addIn);
            Assert.Empty(menuBar.Items);
            Assert.All(popup.Bar.Items, c => Assert.Empty(c.ClickEvents.Point.Sinks<object>()));
            Assert.Empty(((Projects)editor.VBProjects).Point.Sinks<object>());
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => Program.ActiveComServer());
        }
    }
}

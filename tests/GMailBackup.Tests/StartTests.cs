using System.Linq;
using System.Windows.Forms;
using GMailBackup;
using Xunit;

namespace GMailBackup.Tests
{
    /// <summary>The program's start as Program.Main makes it: the unlicensed demo, and the licence table's refusals.</summary>
    public class StartTests
    {
        [Fact]
        public void DemoStartShowsTheDemoTitleAndTheBuyButton()
        {
            FrmMain objMain = new FrmMain("DEMO", "100");
            try
            {
                objMain.Show();
                // Lets pending window messages run, so the form's load code has run before the
                // checks.
                Application.DoEvents();

                Assert.False(objMain.IsDisposed);
                Assert.EndsWith(" - Demo Version", objMain.Text);
                ToolStripItem objBuy = objMain.Controls.Find("toolStrip_Main", true).OfType<ToolStrip>().Single().Items["toolStripButtonBuy"];
                Assert.True(objBuy.Visible);
            }
            finally
            {
                objMain.Hide();
            }
        }

        [Theory]
        [InlineData("DEMO", "999")]
        [InlineData("FULL", "999")]
        public void AnotherCodeClosesTheForm(string p_strType, string p_strCode)
        {
            // A refused code makes the constructor itself dispose the form, whatever the type.
            Assert.True(new FrmMain(p_strType, p_strCode).IsDisposed);
        }
    }
}

/*
 * Opens the main form and checks its title, its 16-pixel icon, the file label, the read-only file
 * name box and the captions of its three buttons, which the other tests click by field name.
 */
using System.Windows.Forms;
using Xunit;

namespace SCRConversionTool.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsItsIconFileBoxAndButtons()
        {
            using (var form = Ui.Start())
            {
                Assert.Equal("Contoso Configuration File Conversion Tool", form.Text);
                Assert.Equal(16, form.Icon.Width);
                Assert.Equal("Load .scr file:", Ui.Field<Label>(form, "label1").Text);
                Assert.True(Ui.Field<TextBox>(form, "textBox_fileName").ReadOnly);
                Assert.Equal("Browse", Ui.Field<Button>(form, "button2").Text);
                Assert.Equal("OK", Ui.Field<Button>(form, "button1").Text);
                Assert.Equal("转换", Ui.Field<Button>(form, "button3").Text);
            }
        }
    }
}

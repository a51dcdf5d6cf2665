namespace WindowsApplication1
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Xunit;

    public class Form2Tests
    {
        private static readonly Encoding ShiftJis = Encoding.GetEncoding("Shift_JIS");

        // Runs the action and closes every message box it opens; tells whether one was seen.
        private static bool ShowsMessage(Action action)
        {
            bool seen = false;
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!(form is Form2))
                    {
                        seen = true;
                        form.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return seen;
        }

        private static string TempPath()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
        }

        private static DataGrid Grid(Form2 form)
        {
            return (DataGrid)form.Controls["dataGrid1"];
        }

        private static DataView View(Form2 form)
        {
            return (DataView)Grid(form).DataSource;
        }

        private static void AddRule(Form2 form, string from, string to)
        {
            DataRowView row = View(form).AddNew();
            row[0] = from;
            row[1] = to;
            row.EndEdit();
        }

        private static void Save(Form2 form)
        {
            form.Show();
            ((Button)form.Controls["button1"]).PerformClick();
        }

        [Fact]
        public void OpensEditsAndSavesRules()
        {
            string path = TempPath();
            File.WriteAllLines(path, new[] { "株式会社,(株)", "abc,xyz" }, ShiftJis);
            Form2 form = new Form2(path);
            DataGrid grid = Grid(form);
            Assert.Equal("定型変換編集 - " + path, form.Text);
            Assert.Equal(2, View(form).Count);
            Assert.Equal("株式会社", grid[0, 0]);
            Assert.Equal("(株)", grid[0, 1]);
            Assert.Equal("abc", grid[1, 0]);
            Assert.Equal("xyz", grid[1, 1]);

            grid[1, 1] = "XYZ";
            AddRule(form, "有限会社", "(有)");
            Assert.False(ShowsMessage(() => Save(form)));

            Assert.Equal(new[] { "株式会社,(株)", "abc,XYZ", "有限会社,(有)" }, File.ReadAllLines(path, ShiftJis));
            Assert.True(form.IsDisposed);
            File.Delete(path);
        }

        [Fact]
        public void AbsentFileStartsEmptyAndSaveCreatesIt()
        {
            string path = TempPath();
            Form2 form = null;
            Assert.False(ShowsMessage(() => form = new Form2(path)));
            Assert.Equal(0, View(form).Count);

            AddRule(form, "a", "b");
            Save(form);
            Assert.Equal(new[] { "a,b" }, File.ReadAllLines(path, ShiftJis));
            File.Delete(path);
        }

        [Fact]
        public void FailedSaveShowsMessageAndKeepsEditsForRetry()
        {
            string path = Path.Combine(TempPath(), "rules.txt");
            Form2 form = new Form2(path);
            AddRule(form, "a", "b");
            Assert.True(ShowsMessage(() => Save(form)));
            Assert.False(form.IsDisposed);
            Assert.False(File.Exists(path));

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Assert.False(ShowsMessage(() => Save(form)));
            Assert.True(form.IsDisposed);
            Assert.Equal(new[] { "a,b" }, File.ReadAllLines(path, ShiftJis));
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public void LinesWithoutCommaAreSkippedAndLaterRulesKept()
        {
            string path = TempPath();
            File.WriteAllLines(path, new[] { "a,b", "", "nocomma", "c,d", "" }, ShiftJis);
            Form2 form = null;
            Assert.False(ShowsMessage(() => form = new Form2(path)));
            Assert.Equal(2, View(form).Count);
            Assert.Equal("c", Grid(form)[1, 0]);
            Assert.Equal("d", Grid(form)[1, 1]);

            Assert.False(ShowsMessage(() => Save(form)));
            Assert.Equal(new[] { "a,b", "c,d" }, File.ReadAllLines(path, ShiftJis));
            File.Delete(path);
        }
    }
}

/*
 * xUnit tests that drive Form1 through its controls: each test picks a tab, types a product name,
 * clicks Run Query and reads the DataTable bound to that tab's grid. A WinForms timer started in
 * the constructor closes every other open form every 200 ms and records its caption, so a message
 * box never blocks a click and tests can check which boxes appeared. Parallelization is disabled
 * for the assembly, which keeps Application.OpenForms limited to one test's forms.
 */
using System.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SqlInjectionTabbedDemo.Tests
{
    // Each test drives Form1 as Program starts it; a timer closes any message box it opens and keeps its caption.
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// The quote ends the name literal, OR 1=1 makes every row match, and -- comments out the
        /// closing quote the query appends.
        /// </summary>
        private const string Injection = "x' OR 1=1 --";

        private readonly Form1 form;
        private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
        private readonly List<string> captions = new List<string>();

        public Form1Tests()
        {
            ApplicationConfiguration.Initialize();
            form = new Form1();
            form.Show();
            closer.Tick += (sender, e) =>
            {
                // ToList copies the open forms first, because Close removes a form from
                // Application.OpenForms while the loop would still be enumerating it.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(open => open != form).ToList())
                {
                    captions.Add(box.Text);
                    box.Close();
                }
            };
            closer.Start();
        }

        [Fact]
        public void VulnerableQueryFindsTheNameAndLetsTheInjectionReturnEveryRow()
        {
            DataTable rows = Run("Vulnerable", "Road-150 Red, 62");
            Assert.Equal("749", Assert.Single(rows.Rows.Cast<DataRow>())["ProductID"].ToString());

            rows = Run("Vulnerable", Injection);
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdventureWorks2022", "Production.Product.tsv");
            // The TSV's first line is a header, so the expected row count is its line count minus
            // one.
            Assert.Equal(File.ReadAllLines(data).Length - 1, rows.Rows.Count);
            Assert.EndsWith("WHERE Name = '" + Injection + "'", Find("txtSqlVulnerable").Text);
            Assert.Empty(captions);
        }

        [Fact]
        public void SecureQueryFindsTheNameAndTreatsTheInjectionAsAName()
        {
            DataTable rows = Run("Secure", "Road-150 Red, 62");
            Assert.Equal("749", Assert.Single(rows.Rows.Cast<DataRow>())["ProductID"].ToString());

            rows = Run("Secure", Injection);
            // The parameter makes the whole input one name value, and no product has that name.
            Assert.Empty(rows.Rows);
            Assert.EndsWith("WHERE Name = @name", Find("txtSqlSecure").Text);
            Assert.Empty(captions);
        }

        [Fact]
        public void BrokenSqlShowsTheDatabaseErrorAndThenTheSampleRows()
        {
            // Without the trailing --, the appended quote is left unmatched and the SQL fails.
            DataTable rows = Run("Vulnerable", "x' OR 1=1");

            Assert.Equal(new[] { "Database Error" }, captions);
            Assert.Equal(8, rows.Rows.Count);
            Assert.Equal(1, rows.Rows[0]["ProductID"]);
        }

        public void Dispose()
        {
            closer.Dispose();
            form.Dispose();
        }

        // Types into the tab's Product Name box and clicks its Run Query button, as a user would.
        private DataTable Run(string tab, string input)
        {
            ((TabControl)Find("tabControl1")).SelectedTab = (TabPage)Find("tab" + tab);
            Find("txtInput" + tab).Text = input;
            ((Button)Find("btnRun" + tab)).PerformClick();
            return (DataTable)((DataGridView)Find("grid" + tab)).DataSource;
        }

        private Control Find(string name)
        {
            // Searches nested controls too, and Single throws unless exactly one control has the
            // name.
            return form.Controls.Find(name, true).Single();
        }
    }
}

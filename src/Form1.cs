/*
 * Runs the same product-name lookup two ways, one per tab, each tab with an input box, a Run Query
 * button, a result grid and a read-only box echoing the SQL. The first tab splices the input into
 * the SQL string and the second sends it as a named parameter. Each click opens its own
 * connection, fills a DataTable and binds it. If the query throws, the handler shows the message
 * and fills the grid from CreateSampleData instead.
 */
using Microsoft.Data.SqlClient;
using System.Data;
using System.Text.RegularExpressions;

namespace SqlInjectionTabbedDemo
{
    public class Form1 : Form
    {
        private TabControl tabControl1;
        private TabPage tabVulnerable;
        private DataGridView gridVulnerable;
        private TextBox txtSqlVulnerable;
        private Button btnRunVulnerable;
        private TextBox txtInputVulnerable;
        private TabPage tabSecure;
        private DataGridView gridSecure;
        private TextBox txtSqlSecure;
        private Button btnRunSecure;
        private TextBox txtInputSecure;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;

        private string connString = "Server=.\\SQL02;Database=AdventureWorks2022;Trusted_Connection=True;TrustServerCertificate=True;";

        private System.ComponentModel.IContainer components = null;

        public Form1()
        {
            InitializeComponent();
        }

        private void btnRunVulnerable_Click(object sender, EventArgs e)
        {
            try
            {
                string userInput = txtInputVulnerable.Text;
                // The input becomes part of the statement text, so a quote typed in it changes the
                // WHERE clause.
                string sqlVulnerable = "SELECT ProductID, Name, ListPrice, ProductNumber FROM Production.Product WHERE Name = '" + userInput + "'";
                txtSqlVulnerable.Text = sqlVulnerable;

                using (SqlConnection conn = new SqlConnection(connString))
                {
                    SqlDataAdapter adapter = new SqlDataAdapter(sqlVulnerable, conn);
                    DataTable dt = new DataTable();
                    // Fill opens the closed connection, runs the query and closes it again, and
                    // the using block then disposes it.
                    adapter.Fill(dt);
                    gridVulnerable.DataSource = dt;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Runs only after a failure, reads the text box again and marks the result as
                // coming from the first tab.
                CreateSampleData(gridVulnerable, txtInputVulnerable.Text, true);
            }
        }

        private void btnRunSecure_Click(object sender, EventArgs e)
        {
            try
            {
                string userInput = txtInputSecure.Text;
                string sqlSecure = "SELECT ProductID, Name, ListPrice, ProductNumber FROM Production.Product WHERE Name = @name";
                txtSqlSecure.Text = sqlSecure;

                using (SqlConnection conn = new SqlConnection(connString))
                {
                    SqlCommand cmd = new SqlCommand(sqlSecure, conn);
                    // The value travels apart from the SQL text, so the echoed statement always
                    // shows @name whatever was typed.
                    cmd.Parameters.AddWithValue("@name", userInput);

                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();
                    adapter.Fill(dt);
                    gridSecure.DataSource = dt;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CreateSampleData(gridSecure, txtInputSecure.Text, false);
            }
        }

        /// <summary>
        /// Builds eight fixed rows with the query's four columns and chooses which ones to show
        /// from the input.
        /// </summary>
        private void CreateSampleData(DataGridView grid, string userInput, bool isVulnerable)
        {
            DataTable sampleData = new DataTable();
            sampleData.Columns.Add("ProductID", typeof(int));
            sampleData.Columns.Add("Name", typeof(string));
            sampleData.Columns.Add("ListPrice", typeof(decimal));
            sampleData.Columns.Add("ProductNumber", typeof(string));

            sampleData.Rows.Add(1, "Road-150 Red, 62", 3578.27m, "BK-R93R-62");
            sampleData.Rows.Add(2, "Road-150 Red, 44", 3578.27m, "BK-R93R-44");
            sampleData.Rows.Add(3, "Mountain-100 Silver, 38", 3399.99m, "BK-M82S-38");
            sampleData.Rows.Add(4, "Mountain-100 Silver, 42", 3399.99m, "BK-M82S-42");
            sampleData.Rows.Add(5, "Road-250 Red, 44", 2443.35m, "BK-R68R-44");
            sampleData.Rows.Add(6, "Road-250 Black, 44", 2443.35m, "BK-R68B-44");
            sampleData.Rows.Add(7, "Mountain-200 Silver, 38", 2319.99m, "BK-M68S-38");
            sampleData.Rows.Add(8, "Mountain-200 Black, 38", 2319.99m, "BK-M68B-38");

            // On the first tab, input holding a quote, "or" in any case and "1=1", such as x' OR
            // 1=1, returns all eight rows unfiltered.
            if (isVulnerable && userInput.Contains("'"))
            {
                if (userInput.ToLower().Contains("or") && userInput.Contains("1=1"))
                {
                    grid.DataSource = sampleData;
                    return;
                }
            }

            DataView view = sampleData.DefaultView;

            if (!string.IsNullOrEmpty(userInput))
            {
                if (isVulnerable)
                {
                    // Contains("or") also matches inside words, so a quote plus "or" anywhere, as
                    // in Motor's, clears the filter too.
                    if (userInput.Contains("'") && userInput.ToLower().Contains("or"))
                    {
                        view.RowFilter = "";
                    }
                    else
                    {
                        // Wraps [, ], * and % in brackets and doubles quotes so RowFilter reads
                        // them literally; Road gives Name LIKE '%Road%', which matches the four
                        // Road rows.
                        view.RowFilter = $"Name LIKE '%{Regex.Replace(userInput, @"[\[\]*%]", "[$0]").Replace("'", "''")}%'";
                    }
                }
                else
                {
                    view.RowFilter = $"Name LIKE '%{Regex.Replace(userInput, @"[\[\]*%]", "[$0]").Replace("'", "''")}%'";
                }
            }

            // ToTable copies only the rows that pass the filter, and empty input leaves all eight.
            grid.DataSource = view.ToTable();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out both tabs with the same controls at the same positions and wires each button to
        /// its handler, with layout suspended until every control is set.
        /// </summary>
        private void InitializeComponent()
        {
            tabControl1 = new TabControl();
            tabVulnerable = new TabPage();
            gridVulnerable = new DataGridView();
            txtSqlVulnerable = new TextBox();
            btnRunVulnerable = new Button();
            txtInputVulnerable = new TextBox();
            label1 = new Label();
            label2 = new Label();
            tabSecure = new TabPage();
            gridSecure = new DataGridView();
            txtSqlSecure = new TextBox();
            btnRunSecure = new Button();
            txtInputSecure = new TextBox();
            label3 = new Label();
            label4 = new Label();
            tabControl1.SuspendLayout();
            tabVulnerable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridVulnerable).BeginInit();
            tabSecure.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridSecure).BeginInit();
            SuspendLayout();
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabVulnerable);
            tabControl1.Controls.Add(tabSecure);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Location = new Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(800, 600);
            tabControl1.TabIndex = 0;
            // 
            // tabVulnerable
            // 
            tabVulnerable.Controls.Add(label2);
            tabVulnerable.Controls.Add(label1);
            tabVulnerable.Controls.Add(gridVulnerable);
            tabVulnerable.Controls.Add(txtSqlVulnerable);
            tabVulnerable.Controls.Add(btnRunVulnerable);
            tabVulnerable.Controls.Add(txtInputVulnerable);
            tabVulnerable.Location = new Point(4, 24);
            tabVulnerable.Name = "tabVulnerable";
            tabVulnerable.Padding = new Padding(3);
            tabVulnerable.Size = new Size(792, 572);
            tabVulnerable.TabIndex = 0;
            tabVulnerable.Text = "Vulnerable Query";
            tabVulnerable.UseVisualStyleBackColor = true;
            // 
            // gridVulnerable
            // 
            gridVulnerable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridVulnerable.Location = new Point(8, 170);
            gridVulnerable.Name = "gridVulnerable";
            gridVulnerable.ReadOnly = true;
            gridVulnerable.RowTemplate.Height = 25;
            gridVulnerable.Size = new Size(776, 230);
            gridVulnerable.TabIndex = 3;
            // 
            // txtSqlVulnerable
            // 
            txtSqlVulnerable.Font = new Font("Consolas", 10F, FontStyle.Regular, GraphicsUnit.Point);
            txtSqlVulnerable.Location = new Point(8, 420);
            txtSqlVulnerable.Multiline = true;
            txtSqlVulnerable.Name = "txtSqlVulnerable";
            txtSqlVulnerable.ReadOnly = true;
            txtSqlVulnerable.ScrollBars = ScrollBars.Both;
            txtSqlVulnerable.Size = new Size(776, 144);
            txtSqlVulnerable.TabIndex = 2;
            txtSqlVulnerable.WordWrap = false;
            // 
            // btnRunVulnerable
            // 
            btnRunVulnerable.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnRunVulnerable.Location = new Point(8, 90);
            btnRunVulnerable.Name = "btnRunVulnerable";
            btnRunVulnerable.Size = new Size(120, 40);
            btnRunVulnerable.TabIndex = 1;
            btnRunVulnerable.Text = "Run Query";
            btnRunVulnerable.UseVisualStyleBackColor = true;
            btnRunVulnerable.Click += btnRunVulnerable_Click;
            // 
            // txtInputVulnerable
            // 
            txtInputVulnerable.Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Point);
            txtInputVulnerable.Location = new Point(8, 40);
            txtInputVulnerable.Name = "txtInputVulnerable";
            txtInputVulnerable.Size = new Size(776, 43);
            txtInputVulnerable.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(8, 20);
            label1.Name = "label1";
            label1.Size = new Size(87, 15);
            label1.TabIndex = 4;
            label1.Text = "Product Name:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(8, 140);
            label2.Name = "label2";
            label2.Size = new Size(46, 15);
            label2.TabIndex = 5;
            label2.Text = "Results:";
            // 
            // tabSecure
            // 
            tabSecure.Controls.Add(label4);
            tabSecure.Controls.Add(label3);
            tabSecure.Controls.Add(gridSecure);
            tabSecure.Controls.Add(txtSqlSecure);
            tabSecure.Controls.Add(btnRunSecure);
            tabSecure.Controls.Add(txtInputSecure);
            tabSecure.Location = new Point(4, 24);
            tabSecure.Name = "tabSecure";
            tabSecure.Padding = new Padding(3);
            tabSecure.Size = new Size(792, 572);
            tabSecure.TabIndex = 1;
            tabSecure.Text = "Secure Query";
            tabSecure.UseVisualStyleBackColor = true;
            // 
            // gridSecure
            // 
            gridSecure.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridSecure.Location = new Point(8, 170);
            gridSecure.Name = "gridSecure";
            gridSecure.ReadOnly = true;
            gridSecure.RowTemplate.Height = 25;
            gridSecure.Size = new Size(776, 230);
            gridSecure.TabIndex = 7;
            // 
            // txtSqlSecure
            // 
            txtSqlSecure.Font = new Font("Consolas", 10F, FontStyle.Regular, GraphicsUnit.Point);
            txtSqlSecure.Location = new Point(8, 420);
            txtSqlSecure.Multiline = true;
            txtSqlSecure.Name = "txtSqlSecure";
            txtSqlSecure.ReadOnly = true;
            txtSqlSecure.ScrollBars = ScrollBars.Both;
            txtSqlSecure.Size = new Size(776, 144);
            txtSqlSecure.TabIndex = 6;
            txtSqlSecure.WordWrap = false;
            // 
            // btnRunSecure
            // 
            btnRunSecure.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnRunSecure.Location = new Point(8, 90);
            btnRunSecure.Name = "btnRunSecure";
            btnRunSecure.Size = new Size(120, 40);
            btnRunSecure.TabIndex = 5;
            btnRunSecure.Text = "Run Query";
            btnRunSecure.UseVisualStyleBackColor = true;
            btnRunSecure.Click += btnRunSecure_Click;
            // 
            // txtInputSecure
            // 
            txtInputSecure.Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Point);
            txtInputSecure.Location = new Point(8, 40);
            txtInputSecure.Name = "txtInputSecure";
            txtInputSecure.Size = new Size(776, 43);
            txtInputSecure.TabIndex = 4;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(8, 20);
            label3.Name = "label3";
            label3.Size = new Size(87, 15);
            label3.TabIndex = 8;
            label3.Text = "Product Name:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(8, 140);
            label4.Name = "label4";
            label4.Size = new Size(46, 15);
            label4.TabIndex = 9;
            label4.Text = "Results:";
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 600);
            Controls.Add(tabControl1);
            Name = "Form1";
            Text = "SQL Injection Demo - Vulnerable vs Secure";
            tabControl1.ResumeLayout(false);
            tabVulnerable.ResumeLayout(false);
            tabVulnerable.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)gridVulnerable).EndInit();
            tabSecure.ResumeLayout(false);
            tabSecure.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)gridSecure).EndInit();
            ResumeLayout(false);
        }
    }
}

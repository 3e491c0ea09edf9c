using System.Windows.Forms;

namespace Telerik.JustMock.Configuration
{
	/// <summary>
	/// One three-state check box per product: linked, not linked, or linked in part.
	/// </summary>
	class ConfigurationForm : Form
	{
		internal ConfigurationForm(JustMockConfiguration configuration)
		{
			this.Text = "JustMock Configuration";
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

			var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
			foreach (var product in configuration.Products)
			{
				var checkBox = new CheckBox { Text = product.Name, ThreeState = true, AutoCheck = false, AutoSize = true, Enabled = product.ProductInstalled };
				ShowState(checkBox, product);
				// Links a product that is not fully linked; unlinks a linked one.
				checkBox.Click += (sender, e) => product.ProductLinked = product.ProductLinked != true;
				product.PropertyChanged += (sender, e) => ShowState(checkBox, product);
				panel.Controls.Add(checkBox);
			}

			var closeButton = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
			closeButton.Click += (sender, e) => this.Close();
			panel.Controls.Add(closeButton);
			this.CancelButton = closeButton;
			this.Controls.Add(panel);
		}

		static void ShowState(CheckBox checkBox, Product product)
		{
			var linked = product.ProductLinked;
			checkBox.CheckState = linked == true ? CheckState.Checked : linked == false ? CheckState.Unchecked : CheckState.Indeterminate;
		}
	}
}

/*
 * Panel for mixed-game tables that stays collapsed until ShowHandIndexInfo fills it with the
 * current variant, its place in the rotation, the hand count and the limit.
 */
using System.Windows;
using System.Windows.Controls;
using CyneNor.Converters;
using CyneNor.Server;

namespace CyneNor.uc
{
	/// <summary>
	/// Логика взаимодействия для ucMixTableHandIndexInfo.xaml
	/// </summary>
	public partial class ucMixTableHandIndexInfo : UserControl
	{
		public ucMixTableHandIndexInfo()
		{
			InitializeComponent();
			this.Visibility = Visibility.Collapsed;
		}

		public void ShowHandIndexInfo(MixTableVariantUpdate variantUpdate)
		{
			this.Visibility = Visibility.Visible;

			string boardState = variantUpdate.OptionDoubleBoard ? ", DB " : string.Empty;
			txtMixTableVariantName.Text = VariantTypeUtil.TypeToString(variantUpdate.CurrentVariant) + boardState;
			// RotateIndex is zero-based, so index 0 is shown as "1".
			txtMixTableVariantIndex.Text = (variantUpdate.RotateIndex + 1).ToString();
			txtMixTableHandIndexNo.Text = variantUpdate.HandNumber.ToString();
			txtMixTableHandIndexOf.Text = variantUpdate.RotateEvery.ToString();

			var converter = new TableSummaryStatusToTagConverter();
			var limitStr = (string)converter.Convert(variantUpdate.Limit, null, "limitstr", null);
			// A limit string of "Undefined" is shown as blank.
			txtMixTableLimit.Text = limitStr == "Undefined" ? string.Empty : limitStr;
		}
	}
}

/*
 * Fills an existing CellGround from option keys that share a prefix: it reads Style first, then
 * any Color, Image or Pin entry into StyleParameter.
 */
using System.Drawing;
using System.Text;
using System.IO;
using UseFullFunctions.Integration.Options;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
	class CellGroundSetter : Loading.NormalCellSetter
	{
		public override object SetData(string prefix, OptionsSearchCollection group, object data)
		{
			CellGround cg = data as CellGround;
			cg.Style = group.GetEnum<CellGroundStyle>(prefix + "Style", cg.Style);
			OptionsKey ok = group.FindName(prefix + "Color");
			if (ok != null)
				cg.StyleParameter = Loading.NormalCellLoader.LoadColor(ok.GetString());
			// When several of Color, Image and Pin are present, each later one overwrites
			// StyleParameter, so Pin wins over Image and Image over Color.
			ok = group.FindName(prefix + "Image");
			if (ok != null)
				cg.StyleParameter = MainGraphic.Manager.CreateImage(ok.GetString());
			ok = group.FindName(prefix + "Pin");
			if (ok != null)
				cg.StyleParameter = Loading.NormalCellLoader.CreateSmartPin(ok);
			return cg;
		}
	}
}

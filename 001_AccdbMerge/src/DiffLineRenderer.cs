using AccdbMerge.Common;
using AccdbMerge.Model;
using AccdbMerge.View;
using GarmeZo.Resources;
using GarmeZo.Data;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Rendering;
using DiffPlex.DiffBuilder.Model;
using System.Windows;
using System.Data.Common;
using GarmeZo.Updates;

/// <summary>ビューに行背景色を効かせるため。</summary>
partial class DiffLineRenderer : ICSharpCode.AvalonEdit.Rendering.IBackgroundRenderer
{
	DiffPiece piece;
	/// <summary>
	/// A single static pen, shared by every renderer instance.
	/// </summary>
	internal static readonly Pen HighlightPenStatic;
}

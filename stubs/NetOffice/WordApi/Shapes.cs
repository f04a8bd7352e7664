// Stand-in for NetOffice WordApi.dll: floating and inline shapes of a Word document. Shapes keep their size,
// position and names as set; converting moves a shape between the document's Shapes and InlineShapes.
// Pictures are not read and nothing is drawn.
using System.Linq;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public class Shapes : StandInCollection<Shape>
    {
        public Shape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Left = null,
            object Top = null, object Width = null, object Height = null, object Anchor = null)
        {
            return Hold(new Shape(this, Anchor as Range) { Type = MsoShapeType.msoPicture }, Left, Top, Width, Height);
        }

        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height, object Anchor = null)
        {
            var shape = Hold(new Shape(this, Anchor as Range), Left, Top, Width, Height);
            shape.TextFrame.TextRange = new Range(shape.Anchor?.Document, 0, 0) { StoryType = WdStoryType.wdTextFrameStory };
            return shape;
        }

        private Shape Hold(Shape shape, object left, object top, object width, object height)
        {
            shape.Left = left == null ? 0f : System.Convert.ToSingle(left);
            shape.Top = top == null ? 0f : System.Convert.ToSingle(top);
            shape.Width = width == null ? 0f : System.Convert.ToSingle(width);
            shape.Height = height == null ? 0f : System.Convert.ToSingle(height);
            shape.Name = "Shape " + (Count + 1);
            InnerList.Add(shape);
            return shape;
        }
    }

    public class GroupShapes : StandInCollection<Shape>
    {
    }

    public class ShapeRange : StandInCollection<Shape>
    {
    }

    public class Shape : COMObject
    {
        private readonly Shapes shapes;

        public Shape(Shapes shapes, Range anchor)
        {
            this.shapes = shapes;
            Anchor = anchor;
            TextFrame = new TextFrame();
        }

        public Range Anchor { get; }

        private static int lastId;

        public int ID { get; } = ++lastId;

        public MsoShapeType Type { get; set; }

        public string Name { get; set; }

        public GroupShapes GroupItems { get; } = new GroupShapes();

        public string AlternativeText { get; set; }

        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;

        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Rotation { get; set; }

        public int LockAnchor { get; set; }

        public MsoTriState LockAspectRatio { get; set; }

        public WdRelativeHorizontalPosition RelativeHorizontalPosition { get; set; }

        public WdRelativeVerticalPosition RelativeVerticalPosition { get; set; }

        public LineFormat Line { get; } = new LineFormat();

        public WrapFormat WrapFormat { get; } = new WrapFormat();

        public TextFrame TextFrame { get; }

        /// <summary>Scales from the current size (the original size of a picture is not known here).</summary>
        public void ScaleHeight(float Factor, MsoTriState RelativeToOriginalSize, object Scale = null)
        {
            Height *= Factor;
        }

        public void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, object Scale = null)
        {
            Width *= Factor;
        }

        public void Select(object Replace = null)
        {
            Anchor?.Select();
        }

        public void Delete()
        {
            shapes.InnerList.Remove(this);
        }

        /// <summary>Becomes an inline shape at its anchor.</summary>
        public InlineShape ConvertToInlineShape()
        {
            Delete();
            var inlineShape = new InlineShape(Anchor.Document.InlineShapes, Anchor.Duplicate) { Width = Width, Height = Height, LockAspectRatio = LockAspectRatio };
            Anchor.Document.InlineShapes.InnerList.Add(inlineShape);
            return inlineShape;
        }
    }

    public class LineFormat : COMObject
    {
        public MsoTriState Visible { get; set; }
    }

    public class WrapFormat : COMObject
    {
        public WdWrapType Type { get; set; }

        public int AllowOverlap { get; set; }

        public WdWrapSideType Side { get; set; }

        public float DistanceTop { get; set; }

        public float DistanceBottom { get; set; }

        public float DistanceLeft { get; set; }

        public float DistanceRight { get; set; }
    }

    public class TextFrame : COMObject
    {
        public Range TextRange { get; set; }

        public Range ContainingRange => TextRange;

        public int AutoSize { get; set; }

        public float MarginTop { get; set; }

        public float MarginBottom { get; set; }

        public float MarginLeft { get; set; }

        public float MarginRight { get; set; }
    }

    public class InlineShapes : StandInCollection<InlineShape>
    {
        public InlineShapes()
        {
        }

        private readonly InlineShapes all;
        private readonly Range scope;

        internal InlineShapes(InlineShapes all, Range scope)
        {
            this.all = all;
            this.scope = scope;
            InnerList.AddRange(all.Where(s => scope.Contains(s.Range)));
        }

        /// <summary>The picture file is not read: the shape has no size until one is set.</summary>
        public InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null)
        {
            var owner = all ?? this;
            var inlineShape = new InlineShape(owner, ((Range)Range ?? scope).Duplicate);
            owner.InnerList.Add(inlineShape);
            if (all != null)
            {
                InnerList.Add(inlineShape);
            }

            return inlineShape;
        }
    }

    public class InlineShape : COMObject
    {
        private readonly InlineShapes inlineShapes;

        public InlineShape(InlineShapes inlineShapes, Range range)
        {
            this.inlineShapes = inlineShapes;
            Range = range;
        }

        public Range Range { get; }

        public WdInlineShapeType Type { get; set; } = WdInlineShapeType.wdInlineShapePicture;

        public float Width { get; set; }

        public float Height { get; set; }

        public float ScaleWidth { get; set; } = 100f;

        public float ScaleHeight { get; set; } = 100f;

        public MsoTriState LockAspectRatio { get; set; }

        public void Delete()
        {
            inlineShapes.InnerList.Remove(this);
        }

        /// <summary>Becomes a floating shape anchored at its range.</summary>
        public Shape ConvertToShape()
        {
            Delete();
            var shape = new Shape(Range.Document.Shapes, Range.Duplicate) { Width = Width, Height = Height, LockAspectRatio = LockAspectRatio, Type = MsoShapeType.msoPicture };
            Range.Document.Shapes.InnerList.Add(shape);
            return shape;
        }
    }
}

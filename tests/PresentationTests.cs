using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;
using DorriRio.Presentation.Container;
using DorriRio.Presentation.Container.Constructs;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Container.Transition;
using DorriRio.Presentation.Container.Wrapper;
using DorriRio.Presentation.Controller;
using DorriRio.Presentation.Theme;
using UiContainer = DorriRio.Presentation.Container.Container;
using UiTheme = DorriRio.Presentation.Theme.Theme;

namespace CombatPool.Tests
{
	// The UI toolkit's rules, with a theme that has no textures, so no window is needed. In the
	// collection of the game, which draws with Theme.Current, so that the two take turns; the game's
	// theme is put back after each test.
	[Collection("Graphics")]
	public class PresentationTests : IDisposable
	{
		readonly UiTheme GameTheme = UiTheme.Current;

		public void Dispose()
		{
			UiTheme.Current = GameTheme;
		}

		class TestTheme : UiTheme
		{
			protected override string Atlas { get { return null; } }
			protected override string FontFile { get { return null; } }
			protected override string MessageUnderlayFile { get { return null; } }
			// Margins of 10 on every side.
			public override MenuSprite WindowBorder { get { return new MenuSprite(this, Color.White, new Rectangle(0, 0, 64, 64), 20, 44, 20, 44, 10, 10, 10, 10); } }
			public override MenuSprite ButtonBorder { get { return WindowBorder; } }
			public override MenuSprite ActiveBorder { get { return WindowBorder; } }
			public override MenuSprite ItemBorder { get { return WindowBorder; } }
			public override int GridSpacing { get { return 10; } }
		}

		// Counts what its parent calls, and takes presses and drags.
		class Probe : UiContainer, IDraggableContainer
		{
			public int Resizes, Draws, Finished;
			public Vector2 Dragged;
			public override void Draw(Rectangle viewport) { Draws++; }
			public override void Resized(Rectangle viewport) { Resizes++; }
			public override UiContainer Click(Rectangle viewport, Point mouse) { return this; }
			public void DragUpdate(Vector2 drag) { Dragged += drag; }
			public void DragFinished() { Finished++; }
		}

		class TestPointer : IPointerController
		{
			public Point Position;
			public bool Down;
			public void Update() { }
			public int GetScreenWidth() { return 0; }
			public int GetScreenHeight() { return 0; }
			public Point GetPointerPosition() { return Position; }
			public bool GetPointerClick() { return Down; }
			public float GetZoomDelta() { return 1; }
		}

		class TestController : PointerController, IController
		{
			public TestController(IPointerController pointer) : base(pointer) { }
			public void DrawIcon(ControllerState icon, Rectangle where) { }
		}

		static readonly Rectangle Window = new Rectangle(0, 0, 390, 390);

		public PresentationTests()
		{
			UiTheme.Current = new TestTheme();
		}

		static GameTime Elapsed(double seconds)
		{
			return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
		}

		[Fact]
		public void GridCellsMeetTheEdgesAndKeepOneSpacingApart()
		{
			var grid = new GridContainer(4, 4);
			var wide = new Probe();
			var corner = new Probe();
			var wideItem = new GridContainer.GridItem(grid, new Rectangle(1, 0, 3, 1), wide);
			var cornerItem = new GridContainer.GridItem(grid, new Rectangle(0, 3, 1, 1), corner);

			// Grown by the spacing of 10, 390 pixels split into cells of 100.
			Assert.Equal(new Rectangle(100, 0, 290, 90), wideItem.GetViewport(Window));
			Assert.Equal(new Rectangle(0, 300, 90, 90), cornerItem.GetViewport(Window));
			Assert.Equal(new Rectangle(110, 20, 290, 90), wideItem.GetViewport(new Rectangle(10, 20, 390, 390)));

			Assert.Same(wide, grid.Click(Window, new Point(389, 50)));
			Assert.Same(corner, grid.Click(Window, new Point(0, 389)));
			// Neither the spacing nor an empty cell takes a press.
			Assert.Null(grid.Click(Window, new Point(95, 50)));
			Assert.Null(grid.Click(Window, new Point(50, 50)));
		}

		[Fact]
		public void DividersSplitTheViewportAndClickThePartUnderThePointer()
		{
			var left = new Probe();
			var right = new Probe();
			var sides = new SideBySideContainer(left, right);
			Assert.Same(left, sides.Click(Window, new Point(194, 10)));
			Assert.Same(right, sides.Click(Window, new Point(195, 10)));

			// A bar of 100 atlas pixels at the bottom, scaled by the theme's 1; nothing above it.
			var bar = new Probe();
			var toolbar = new ToolbarContainer(null, bar, 100);
			Assert.Null(toolbar.Click(Window, new Point(10, 289)));
			Assert.Same(bar, toolbar.Click(Window, new Point(10, 290)));

			// The frame's margins of 10 take no press.
			var framed = new Probe();
			var frame = new MenuSpriteContainer(UiTheme.Current.WindowBorder, framed);
			Assert.Null(frame.Click(Window, new Point(5, 100)));
			Assert.Same(framed, frame.Click(Window, new Point(10, 100)));

			// The split screen's grid hands on what its cell took.
			var cell = new Probe();
			var split = new DynamicGridContainer();
			new DynamicGridContainer.GridItem(split, cell);
			split.Resized(Window);
			Assert.Same(cell, split.Click(Window, new Point(100, 100)));
		}

		[Fact]
		public void ChildrenAreResizedOnceBeforeTheyAreFirstDrawn()
		{
			var a = new Probe();
			var b = new Probe();
			var stack = new StackContainer(a, b);
			var root = new RootContainer(stack);
			root.Draw(Window);
			root.Draw(Window);
			Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { a.Resizes, a.Draws, b.Resizes, b.Draws });

			var c = new Probe();
			stack.ChildChanged(b, c);
			root.Draw(Window);
			root.Draw(Window);
			Assert.Equal(new[] { 1, 1, 2 }, new[] { a.Resizes, c.Resizes, c.Draws });

			// A window of another size lays everything out again.
			root.Draw(new Rectangle(0, 0, 800, 600));
			Assert.Equal(new[] { 2, 2 }, new[] { a.Resizes, c.Resizes });
		}

		[Fact]
		public void AStackLeftWithOneChildGivesItItsPlace()
		{
			var a = new Probe();
			var b = new Probe();
			var stack = new StackContainer(a, b);
			var root = new RootContainer(stack);
			stack.ChildChanged(b, null);
			Assert.Same(a, root.Child);
			Assert.Same(root, a.ParentContainer);
		}

		// As in the menus: the old window slides out and the new one in, in either order in the
		// stack, and the new window ends in the old one's place.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SlidesEndWithTheNewWindowInTheOldOnesPlace(bool exitFirst)
		{
			var oldWindow = new Probe();
			var newWindow = new Probe();
			var root = new RootContainer(oldWindow);
			UiContainer parent = oldWindow.ParentContainer;
			var exit = new SlideTransition(new Vector2(-1, 0), oldWindow, false, true);
			var enter = new SlideTransition(new Vector2(1, 0), newWindow, false, false);
			parent.ChildChanged(oldWindow, exitFirst ? new StackContainer(exit, enter) : new StackContainer(enter, exit));

			root.Update(Elapsed(0.3));
			Assert.IsType<StackContainer>(root.Child);
			// Transitions take no presses while they run.
			Assert.Null(root.Click(Window, new Point(10, 10)));
			root.Update(Elapsed(0.3));
			Assert.Same(newWindow, root.Child);
			Assert.Same(root, newWindow.ParentContainer);
		}

		[Fact]
		public void AnIgnoredFirstFrameDoesNotCountAndAnExitLeavesTheOtherChild()
		{
			var below = new Probe();
			var leaving = new Probe();
			var root = new RootContainer(new StackContainer(below, new FadeTransition(leaving, true, true, true)));
			root.Update(Elapsed(10));
			Assert.IsType<StackContainer>(root.Child);
			root.Update(Elapsed(0.5));
			Assert.Same(below, root.Child);
		}

		[Fact]
		public void SelectorWrapsAroundAndReportsEachChange()
		{
			var selector = new Selector(new List<List<string>> { new List<string> { "a", "1" }, new List<string> { "b", "2" }, new List<string> { "c", "3" } });
			selector.Selected = 1;
			int changes = 0;
			selector.SelectionChanged += (sender, e) => changes++;
			Assert.Same(selector, selector.Click(Window, Point.Zero));
			Assert.Equal(2, selector.Selected);
			selector.Click(Window, Point.Zero);
			Assert.Equal(0, selector.Selected);
			Assert.Equal(2, changes);
		}

		[Fact]
		public void SliderTakesItsValueFromThePointer()
		{
			var slider = new Slider(0.5f);
			int changes = 0;
			slider.ValueChanged += (sender, e) => changes++;
			// The knob's centre runs from 50 to 250 in a slider 300 wide and 100 high.
			var area = new Rectangle(0, 0, 300, 100);
			slider.Click(area, new Point(100, 50));
			Assert.Equal(0.25f, slider.Value, 4);
			slider.DragUpdate(new Vector2(100, 30));
			Assert.Equal(0.75f, slider.Value, 4);
			slider.DragUpdate(new Vector2(500, 0));
			Assert.Equal(1f, slider.Value, 4);
			slider.Click(area, new Point(10, 50));
			Assert.Equal(0f, slider.Value, 4);
			Assert.Equal(4, changes);
		}

		[Fact]
		public void APressClicksOnceAndItsDragGoesToWhatItClicked()
		{
			var button = new ButtonBase();
			int clicks = 0;
			button.Clicked += (sender, e) => clicks++;
			var draggable = new Probe();
			var grid = new GridContainer(2, 1);
			new GridContainer.GridItem(grid, new Rectangle(0, 0, 1, 1), button);
			new GridContainer.GridItem(grid, new Rectangle(1, 0, 1, 1), draggable);
			var root = new RootContainer(grid);
			var pointer = new TestPointer();
			var controller = new TestController(pointer);
			Action<int, int, bool> step = (x, y, down) =>
			{
				pointer.Position = new Point(x, y);
				pointer.Down = down;
				controller.Update(Elapsed(0.1));
				root.Input(controller, Window);
			};

			// Held for three updates, the button is clicked once.
			step(50, 50, true);
			Assert.Equal(ControllerState.ImmediateClick, controller.GetState());
			step(50, 50, true);
			step(50, 50, true);
			step(50, 50, false);
			Assert.Equal(ControllerState.Click, controller.GetState());
			Assert.Equal(1, clicks);

			step(300, 50, true);
			step(310, 45, true);
			step(330, 45, true);
			Assert.Equal(new Vector2(30, -5), draggable.Dragged);
			Assert.Equal(0, draggable.Finished);
			// Let go while still moving.
			step(340, 45, false);
			Assert.Equal(ControllerState.Flick, controller.GetState());
			Assert.Equal(1, draggable.Finished);

			// A dropped press reaches nothing until the pointer is let go.
			pointer.Position = new Point(50, 50);
			pointer.Down = true;
			controller.Update(Elapsed(0.1));
			controller.Drop();
			root.Input(controller, Window);
			step(50, 50, true);
			Assert.Equal(ControllerState.Idle, controller.GetState());
			step(50, 50, false);
			step(50, 50, true);
			Assert.Equal(2, clicks);
		}
	}
}

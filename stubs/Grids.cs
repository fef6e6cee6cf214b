// Small working replacement for Gamelogic Grids (Gamelogic, Gamelogic.Grids): a rectangular grid
// whose row 0 is the top row, its neighbours, and a map from grid points to positions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic {
    public static class VectorExtensions {
        public static Vector2 HadamardMul(this Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        public static void SetScaleXYZ(this Transform transform, float scale) => transform.localScale = Vector3.one * scale;
    }
}

namespace Gamelogic.Grids {
    /// <summary>X is the column, Y the row counted from the top.</summary>
    public struct RectPoint : IEquatable<RectPoint> {
        public int X { get; }
        public int Y { get; }

        public RectPoint(int x, int y) {
            X = x;
            Y = y;
        }

        public bool Equals(RectPoint other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is RectPoint p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public static bool operator ==(RectPoint a, RectPoint b) => a.Equals(b);
        public static bool operator !=(RectPoint a, RectPoint b) => !a.Equals(b);
        public override string ToString() => X + "," + Y;
    }

    /// <summary>Enumerates its points row by row, from the top row.</summary>
    public interface IGrid<TCell, TPoint> : IEnumerable<TPoint> {
        TCell this[TPoint point] { get; set; }
        IEnumerable<TCell> Values { get; }
        IEnumerable<TPoint> GetNeighbors(TPoint point);
    }

    public class RectGrid<TCell> : IGrid<TCell, RectPoint> {
        private static readonly RectPoint[] Main = { new RectPoint(1, 0), new RectPoint(-1, 0), new RectPoint(0, 1), new RectPoint(0, -1) };
        private static readonly RectPoint[] Diagonals = { new RectPoint(1, 1), new RectPoint(-1, 1), new RectPoint(1, -1), new RectPoint(-1, -1) };

        private readonly TCell[,] _cells;
        private RectPoint[] _directions = Main;

        public int Width { get; }
        public int Height { get; }

        private RectGrid(int width, int height) {
            Width = width;
            Height = height;
            _cells = new TCell[width, height];
        }

        public static RectGrid<TCell> Rectangle(int width, int height) => new RectGrid<TCell>(width, height);

        public bool Contains(RectPoint p) => p.X >= 0 && p.Y >= 0 && p.X < Width && p.Y < Height;

        public TCell this[RectPoint point] {
            get => _cells[point.X, point.Y];
            set => _cells[point.X, point.Y] = value;
        }

        public IEnumerable<TCell> Values => this.Select(p => this[p]);

        /// <summary>The same shape with cells of another type, each cell cast from this grid's.</summary>
        public IGrid<TNewCell, TNewPoint> CastValues<TNewCell, TNewPoint>() {
            var grid = new RectGrid<TNewCell>(Width, Height) { _directions = _directions };
            foreach (var p in this) {
                grid[p] = (TNewCell)(object)this[p];
            }
            return (IGrid<TNewCell, TNewPoint>)grid;
        }

        public void SetNeighborsMainAndDiagonals() => _directions = Main.Concat(Diagonals).ToArray();

        /// <summary>A point outside the grid has none.</summary>
        public IEnumerable<RectPoint> GetNeighbors(RectPoint point) {
            if (!Contains(point)) {
                return Enumerable.Empty<RectPoint>();
            }
            return _directions.Select(d => new RectPoint(point.X + d.X, point.Y + d.Y)).Where(Contains);
        }

        public IEnumerator<RectPoint> GetEnumerator() {
            for (int y = 0; y < Height; y++) {
                for (int x = 0; x < Width; x++) {
                    yield return new RectPoint(x, y);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SpriteCell : MonoBehaviour {
        public Vector2 Dimensions;
    }

    public interface IMap3D<TPoint> {
        Vector3 this[TPoint point] { get; }
    }

    /// <summary>Cells of the given size; ReflectAboutX puts row 0 at the top.</summary>
    public class RectMap : IMap3D<RectPoint> {
        private readonly Vector2 _cell;
        private float _ySign = 1;
        private Rect _window;
        private Vector2 _offset;

        public RectMap(Vector2 cellDimensions) {
            _cell = cellDimensions;
        }

        public Vector3 this[RectPoint p] => new Vector3(_offset.x + p.X * _cell.x, _offset.y + _ySign * p.Y * _cell.y, 0);

        public RectMap ReflectAboutX() {
            _ySign = -_ySign;
            return this;
        }

        public RectMap WithWindow(Rect window) {
            _window = window;
            return this;
        }

        /// <summary>Centres the grid's cells in the window.</summary>
        public RectMap AlignMiddleCenter<TCell>(IGrid<TCell, RectPoint> grid) {
            var points = grid.ToList();
            float midX = (points.Min(p => p.X) + points.Max(p => p.X)) / 2f;
            float midY = (points.Min(p => p.Y) + points.Max(p => p.Y)) / 2f;
            _offset = new Vector2(_window.center.x - midX * _cell.x, _window.center.y - _ySign * midY * _cell.y);
            return this;
        }

        public IMap3D<RectPoint> To3DXY() => this;
    }
}

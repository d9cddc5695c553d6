using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>One drawn side of a station. It holds its facing, the model worn there, the size of the ground it takes up, and the side it is a flipped copy of, if any.</summary>
    /// <typeparam name="TModel">The kind of model worn there.</typeparam>
    internal sealed class TaldatiaSide<TModel> where TModel : class
    {
        /// <param name="facing">Which way this side faces.</param>
        /// <param name="model">The model worn there.</param>
        /// <param name="size">The size of the ground it takes up there.</param>
        /// <param name="mirrorOf">Which side this one is a flipped copy of. Leave it unset for a side of its own.</param>
        internal TaldatiaSide(TaldatiaFacing facing, TModel model, Vector3 size, TaldatiaFacing? mirrorOf = null)
        {
            Facing = facing;
            Model = model;
            Size = size;
            MirrorOf = mirrorOf;
        }
        /// <summary>Which way this side faces.</summary>
        internal TaldatiaFacing Facing { get; }
        /// <summary>The facing's number: 0 for down, then left, up and right.</summary>
        internal int RotationIndex => (int)Facing;
        /// <summary>The model worn there.</summary>
        internal TModel Model { get; set; }
        /// <summary>The size of the ground it takes up there.</summary>
        internal Vector3 Size { get; set; }
        /// <summary>The construction site worn there while the station is unbuilt.</summary>
        internal TModel Site { get; set; }
        /// <summary>Which side this one is a flipped copy of. <c>null</c> for a side of its own.</summary>
        internal TaldatiaFacing? MirrorOf { get; }
        /// <summary>Whether this is a flipped copy of another side.</summary>
        internal bool IsMirrored => MirrorOf.HasValue;
    }

    /// <summary>
    /// A station's four sides: down, left, up and right. Each side keeps the model it is given, the size of the ground it takes up and its
    /// construction site. An empty left or right side can take a flipped copy of the opposite side.
    /// </summary>
    internal sealed class TaldatiaStationSides<TModel> where TModel : class
    {
        /// <summary>
        /// The array index equals the facing's number, which Set, SetSite and Resolve rely on.
        /// </summary>
        private readonly TaldatiaSide<TModel>[] _slots =
        {
            new TaldatiaSide<TModel>(TaldatiaFacing.Down, null, Vector3.zero),
            new TaldatiaSide<TModel>(TaldatiaFacing.Left, null, Vector3.zero),
            new TaldatiaSide<TModel>(TaldatiaFacing.Up, null, Vector3.zero),
            new TaldatiaSide<TModel>(TaldatiaFacing.Right, null, Vector3.zero),
        };
        /// <summary>Whether the down side has a model.</summary>
        internal bool HasModel => _slots[0].Model != null;
        /// <summary>How many sides have a model.</summary>
        internal int DrawnCount => _slots.Count(slot => slot.Model != null);

        /// <summary>The side opposite a facing, for left and right only.</summary>
        /// <param name="facing">The facing to look across from.</param>
        /// <returns>The opposite side, or <c>null</c> for up and down.</returns>
        internal static TaldatiaFacing? Opposite(TaldatiaFacing facing)
        {
            switch (facing) {
                case TaldatiaFacing.Left: return TaldatiaFacing.Right;
                case TaldatiaFacing.Right: return TaldatiaFacing.Left;
                default: return null;
            }
        }

        /// <summary>
        /// Size must be strictly above zero on every axis; zero on any axis throws.
        /// </summary>
        private static void CheckSize(Vector3 size) { if (size.x <= 0 || size.y <= 0 || size.z <= 0) throw new ArgumentOutOfRangeException(nameof(size), "A side's size can't be zero or below on any axis. Got " + size + "."); }

        /// <summary>
        /// Sets the model a side wears, together with the size of the ground it takes up there.
        /// </summary>
        /// <param name="facing">The side to set.</param>
        /// <param name="model">The model it should wear.</param>
        /// <param name="size">The size of the ground it takes up there. Every axis must be above zero.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">If an axis of the size is zero or below.</exception>
        internal void Set(TaldatiaFacing facing, TModel model, Vector3 size) { CheckSize(size); var slot = _slots[(int)facing]; slot.Model = model; slot.Size = size; }

        /// <summary>
        /// Sets the construction site a side wears while the station is unbuilt.
        /// </summary>
        /// <param name="facing">The side to set.</param>
        /// <param name="site">The site it should wear.</param>
        internal void SetSite(TaldatiaFacing facing, TModel site) => _slots[(int)facing].Site = site;

        /// <summary>
        /// Returns every side that has a model, in facing order. When mirroring is asked for, an empty left or right side takes a flipped copy of
        /// the opposite side, if that side has a model.
        /// </summary>
        /// <param name="mirror">Whether empty sides take a flipped copy of the opposite side.</param>
        /// <returns>The drawn sides, in facing order.</returns>
        internal IReadOnlyList<TaldatiaSide<TModel>> Resolve(bool mirror)
        {
            // Down is the only side that must have a model; the others may stay empty.
            if (!HasModel) throw new InvalidOperationException("A station needs a model. Call Model on the builder.");
            var drawn = new List<TaldatiaSide<TModel>>();
            foreach (var slot in _slots) {
                if (slot.Model != null) drawn.Add(slot);
                else if (mirror) {
                    var opposite = Opposite(slot.Facing);
                    // Up and down have no opposite, so an empty up side stays undrawn even with
                    // mirroring on.
                    if (opposite.HasValue && _slots[(int)opposite.Value].Model != null) {
                        var mirrored = _slots[(int)opposite.Value];
                        // The mirrored side copies the opposite side's size and site as they are
                        // at this call, so later changes to that side do not reach it.
                        drawn.Add(new TaldatiaSide<TModel>(slot.Facing, mirrored.Model, mirrored.Size, opposite.Value) { Site = mirrored.Site });
                    }
                }
            }
            return drawn;
        }
    }
}

/*
 * Treats two placements as equal when they have the same runtime type and the same X and Y
 * location, for use in hashed collections.
 */
using System;
using System.Collections.Generic;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;

namespace AltaLio.Schematic.Generator
{
    /// <summary>
    /// Comparer for Placement object from Eplan API
    /// </summary>
    class PlacementComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T x, T y)
        {
            Placement xp = x as Placement;
            Placement yp = y as Placement;

            Type typeX = xp.GetType();
            Type typeY = yp.GetType();

            return xp.Location.X == yp.Location.X && xp.Location.Y == yp.Location.Y && typeX == typeY;
        }

        public int GetHashCode(T obj)
        {
            Placement p = obj as Placement;
            // Equal placements share X and Y, so they get equal hashes; the sum is truncated to
            // int.
            int hash = (int)(p.Location.X + 19 * p.Location.Y);
            return hash;
        }
    }

}

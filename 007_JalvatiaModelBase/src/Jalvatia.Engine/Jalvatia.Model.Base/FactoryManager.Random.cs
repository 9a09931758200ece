using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public partial class FactoryManager
    {
        private static Random _random = new Random();

        /// <summary>The random source of the model's draws (distributions, choices).</summary>
        internal static Random Random { get { return _random; } }

        /// <summary>Makes the draws of a run repeatable.</summary>
        public static void SetRandomSeed(int seed)
        {
            _random = new Random(seed);
        }

        /// <summary>A random integer in [min, max).</summary>
        public int GetRandomValue(int min, int max)
        {
            return _random.Next(min, max);
        }

        /// <summary>Makes the given bays neighbours of each other (a point or station shared by several bays).</summary>
        public void SetNeighborBay(List<string> bayNames)
        {
            foreach (string name in bayNames)
            {
                if (!Bays.ContainsKey(name))
                    continue;
                Bay bay = Bays[name];
                foreach (string other in bayNames)
                {
                    if (other != name && Bays.ContainsKey(other) && !bay.NeighborBay.Contains(Bays[other]))
                        bay.NeighborBay.Add(Bays[other]);
                }
            }
        }
    }
}

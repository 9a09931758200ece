using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>Walkway of the persons (PCS).</summary>
    public class PersonLine : GuidedLine
    {
        public PersonLine() { }

        public PersonLine(uint id, string name) : base(id, name) { }

        public void AddPerson(Person person)
        {
            if (!EnteredEntities.Contains(person))
                EnteredEntities.Add(person);
        }
    }

    public class PersonPoint : TransportPoint
    {
        public PersonPoint() { }

        public PersonPoint(uint id, string name) : base(id, name) { }
    }

    public class PersonStation : LineStation
    {
        public PersonStation() { }

        public new PersonLine Line { get { return base.Line as PersonLine; } set { base.Line = value; } }
    }
}

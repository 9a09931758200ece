/*
 * Holds client states in a BindingList, exposed as a plain IList for binding, and finds entries by
 * ID. UpdateState copies the new state onto the stored entry and then calls ResetItem, because
 * ClientState raises no change events of its own.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace Jalvatia.Model.Base
{
    public class ClientStateList
    {
        readonly BindingList<ClientState> collection = new BindingList<ClientState>();

        public IList List
        {
            get { return collection; }
        }

        public void AddClient(ClientState cs)
        {
            collection.Add(cs);
        }

        /// <summary>
        /// Finds entries with a linear scan by ID; exceptions are printed to the console rather
        /// than rethrown.
        /// </summary>
        public void RemoveClient(uint id)
        {
            try
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i].ID == id)
                    {
                        collection.RemoveAt(i);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// The stored object keeps its identity and only its state is overwritten; an ID that is
        /// not in the list changes nothing.
        /// </summary>
        public void UpdateState(ClientState cs)
        {
            try
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i].ID == cs.ID)
                    {
                        collection[i].eClientState = cs.eClientState;
                        collection.ResetItem(i);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}

/*
 * Prism event asking to open an editor for a Guid, placed either relative to a sender Window or at
 * given left and top coordinates.
 */
using Microsoft.Practices.Prism.Events;
using JalneTro.Shared.DocumentFunction;
using System;
using System.Windows;

namespace JalneTro.Shared.Events
{
    public class OpenEditorEvent : CompositePresentationEvent<OpenEditorEventArgs> { }

    public class OpenEditorEventArgs
    {
        public OpenEditorEventArgs(Guid id, Window sender)
        {
            Id = id;
            Sender = sender;
        }

        /// <summary>
        /// Sender stays null here, and the other constructor leaves both coordinates at 0, so
        /// handlers must check which was supplied.
        /// </summary>
        public OpenEditorEventArgs(Guid id, double left, double top)
        {
            Id = id;
            SenderLeft = left;
            SenderTop = top;
        }

        public Guid Id { get; }
        public Window Sender { get; }

        public double SenderLeft { get; }
        public double SenderTop { get; }
    }
}

namespace Evderen.PExplorer.Core.Plugins
{
    using System;
	using System.Collections.Generic;
    using Evderen.PExplorer.Core.BackendInterfaces;
    using Evderen.PExplorer.Core.Graph;
    using Evderen.PExplorer.Core.Util;

    /// <summary>
    /// The interface all commands are derived from.
    /// </summary>
    /// It is suggested to derive all the commands either from PartialCommand or CompositeCommand depending on purpose.
    public interface Command
	{
        /// <summary>
        /// Gets the text associated with this command.
        /// </summary>
        /// <value>The text.</value>
        string Text { get; }

        /// <summary>
        /// Determines whether this command is enabled for the specified item.
        /// </summary>
        /// <returns><c>true</c> if this instance is enabled for the specified item; otherwise, <c>false</c>.</returns>
        /// <param name="item">Item.</param>
        bool IsEnabledFor(Element item);

        /// <summary>
        /// Executes this command on the specified item.
        /// </summary>
        /// <param name="item">Item.</param>
        void ExecuteOn(Element item);
	}

    public interface CommandEx : Command
    {
        object Sender { get; set; }
    }

	public abstract class PartialCommand : Command
	{
	    public abstract string Text { get; }

        /// <summary>
        /// Determines whether this command is enabled for the specified item.
        /// </summary>
        /// <returns><c>true</c> if this instance is enabled for the specified item; otherwise, <c>false</c>.</returns>
        /// <param name="item">Item.</param>
        public abstract bool IsEnabledFor(Element item);

        /// <summary>
        /// Executes this command on the specified item.
        /// </summary>
        /// <param name="item">Item.</param>
        public abstract void ExecuteOn(Element item);

        /// <summary>
        /// Gets the command name. If not overriden returns value of Text.
        /// </summary>
        /// <value>The name of the command.</value>
        public virtual string CommandName { get { return Text; } }

        protected PartialCommand()
        {
        }
    }

    public class CommandSenderIsNotSetException : Exception
    {
        public CommandSenderIsNotSetException() : base("Command sender is not set")
        {
        }
    }

    /// <summary>
    /// A command enabled if any of it parts is enabled, its name is name of its first part, 
    /// executing it is executing all enabled commands.
    /// </summary>
    public class CompositeCommand : Command
    {
        /// <summary>
        /// Gets the command parts.
        /// </summary>
        /// <value>The parts.</value>
        public List <PartialCommand> Parts { get; private set; }
        
        public CompositeCommand()
        {
            Parts = new List<PartialCommand>();
        }

        /// <summary>
        /// Gets the name of the command, which is name of the first command part.
        /// </summary>
        /// <value>The name of the command.</value>
        public string CommandName
        {
            get
            {
                if (Parts.Count == 0)
                    return "";
                return Parts[0].CommandName;
            }
        }

        /// <summary>
        /// Gets the text associated with this command. If there are two or move parts, the command name is returned.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                if (Parts.Count == 0)
                    return "";
                if (Parts.Count == 1)
                    return Parts[0].Text;
                return CommandName;
            }
        }

        /// <summary>
        /// Determines whether this command is enabled for the specified item (if any of its parts returns true).
        /// </summary>
        /// <returns><c>true</c> if this instance is enabled for the specified item; otherwise, <c>false</c>.</returns>
        /// <param name="item">Item.</param>
        public bool IsEnabledFor(Element item)
        {
            foreach (PartialCommand c in Parts)
            {
                if (c.IsEnabledFor(item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Executes this command on the specified item (executes all enabled commands).
        /// </summary>
        /// <param name="item">Item.</param>
        public void ExecuteOn(Element item)
        {
            foreach (PartialCommand c in Parts)
            {
                if (c.IsEnabledFor(item))
                    c.ExecuteOn(item);
            }
        }
    }
}

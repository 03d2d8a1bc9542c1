/*
 * Base type whose subclasses carry their own data and act only through Execute.
 */
namespace CommandPattern {
    using UnityEngine;

    public abstract class Command {
        public abstract void Execute();
    }
}

/*
 * A reversible edit: Execute applies it and Undo reverts it.
 */
namespace Growing.Authorware.Commands
{
    interface IGrowingCommand
    {
        void Execute();
        void Undo();
    }
}

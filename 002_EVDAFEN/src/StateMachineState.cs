/*
 * Base for states: UpdateWithDt returns the next state or itself, and Exit runs on leaving.
 */
#region Using Statements
#endregion

public abstract class StateMachineState
{
    protected StateMachine machine;

    public abstract StateMachineState UpdateWithDt(float dt);

    public abstract void Exit();
}

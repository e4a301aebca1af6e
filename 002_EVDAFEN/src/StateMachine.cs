/// <summary>
/// Runs one state and delays transitions by a tick. A different state returned from UpdateWithDt is
/// kept pending, and the next call runs the current state's Exit, makes the pending state current
/// and updates it. A state that returns itself stays current.
/// </summary>
public class StateMachine
{
    private StateMachineState currentState;
    private StateMachineState nextState;

    public StateMachine (StateMachineState state)
    {
        this.currentState = state;
        this.nextState = null;
    }
	
	public void UpdateWithDt(float dt)
	{
        if (this.nextState != null)
        {
            this.currentState.Exit();
            this.currentState = this.nextState;
            this.nextState = null;
        }

        StateMachineState newState = this.currentState.UpdateWithDt(dt);

        if (newState != this.currentState)
        {
            this.nextState = newState;
        }
	}
	public StateMachineState CurrentState()
	{
        return this.currentState;
	}
	
	public string CurrentStateAsString()
	{
        return this.currentState.ToString();
	}
}

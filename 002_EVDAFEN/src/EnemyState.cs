/// <summary>
/// A state of an Enemy's state machine. It stays as it is (UpdateWithDt returns this) and leaves
/// nothing behind (Exit does nothing) unless a subclass says otherwise.
/// </summary>
public class EnemyState : StateMachineState
{
	protected Enemy enemy;

	public EnemyState(Enemy pEnemy)
	{
		enemy = pEnemy;
	}

	public override StateMachineState UpdateWithDt(float dt)
	{
		return this;
	}

	public override void Exit()
	{
	}
}

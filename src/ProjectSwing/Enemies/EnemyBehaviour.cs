/*
 * Base for enemy state behaviours: OnUpdate returns the next State, and OnChangedState is an
 * optional hook on transitions.
 */
using ProjectSwing.Initialization;

namespace ProjectSwing.Enemies
{
    public abstract class EnemyBehaviour : DependentMonoBehaviour
    {
        public abstract State OnUpdate();

        public virtual void OnChangedState(State prevState, State newState)
        {
        }
    }
}

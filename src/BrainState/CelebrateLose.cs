/*
 * Each frame walks the player to a role-based spot by his own goal.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX.BrainState {
  class CelebrateLose : State {
    public override void Update() {
      Brain.MoveTo(MyTeam.GoalPosition + MyTeam.Direction * Vector3.UnitZ +
        (float)Client.Role * Vector3.UnitX * 1.5f);
    }
  }
}

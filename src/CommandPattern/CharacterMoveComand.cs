/*
 * Stores a body, its transform and a fixed 2D offset, and on each Execute moves the Rigidbody2D by
 * that offset.
 */
namespace CommandPattern {
    using UnityEngine;

    public class CharacterMoveComand: Command {
        private readonly Rigidbody2D RBCharacter;
        private readonly Transform transformCharacter;
        private Vector2 deltaPos;
        public CharacterMoveComand(Rigidbody2D _RBCharacter, Transform _transformCharacter, Vector2 _deltaPos) {
            RBCharacter = _RBCharacter;
            transformCharacter = _transformCharacter;
            deltaPos = _deltaPos;
        }

        public void Move() {
            // The start point is the transform's x and y at call time, with z dropped, not a
            // position saved at construction.
            Vector2 pos = new Vector2(transformCharacter.position.x, transformCharacter.position.y);
            RBCharacter.MovePosition(pos + deltaPos);
        }

        public override void Execute() {
            Move();
        }
    }
}

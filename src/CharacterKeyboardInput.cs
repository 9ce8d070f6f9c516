/*
 * Reads the keyboard each frame and drives a BusRushCharacter. The held forward and turn keys
 * build a direction, which is scaled by m_runVelocity and passed to Move every frame, even when
 * zero. A press of the jump key calls Jump(true), and the crouch key toggles between Crouch and
 * Standup based on isCrouching.
 */
using BR;
using UnityEngine;

public class CharacterKeyboardInput : CharacterInput {
    [SerializeField]
    private BusRushCharacter m_character;
    [SerializeField]
    private KeyCode m_forwardKey = KeyCode.W;
    [SerializeField]
    private KeyCode m_turnLeftKey = KeyCode.A;
    [SerializeField]
    private KeyCode m_turnRightKey = KeyCode.D;
    [SerializeField]
    private KeyCode m_jumpKey = KeyCode.Space;
    [SerializeField]
    private KeyCode m_crouchKey = KeyCode.C;
    [SerializeField]
    private KeyCode m_boardKey;
    [SerializeField]
    private float m_runVelocity = 1f;
    [SerializeField]
    private PrefabManager m_prefabList;

    void Update() {
        Vector3 vec = Vector3.zero;
        if (Input.GetKey(m_forwardKey))
            vec.z = 1f;
        if (Input.GetKey(m_turnRightKey))
            vec.x = 1f;
        // When both turn keys are held, left is checked last and wins, giving x = -1.
        if (Input.GetKey(m_turnLeftKey))
            vec.x = -1f;
        m_character.Move(vec * m_runVelocity);

        if (Input.GetKeyDown(m_jumpKey))
            m_character.Jump(true);

        if (Input.GetKeyDown(m_crouchKey)) {
            if (!m_character.isCrouching) {
                m_character.Crouch();
            } else {
                m_character.Standup();
            }
        }
    }
}

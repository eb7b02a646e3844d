/*
 * Moves an object's local position, rotation or scale toward random targets: each entry in
 * m_Manipulations draws a target from its ranges and the object eases toward it. Awake and
 * PoolOnStart both run Init on every entry, which records the base pose and snaps the object to a
 * first random pose. Update then drives only entries with m_Loop set, drawing a new target every
 * m_Time seconds; entries without it keep the pose Init gave. Several entries may act on the
 * object, each writing the transform in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectManipulation : MonoBehaviour
{
    [Serializable]
    public class Manipulation
    {
        public enum Type
        {
            None = -1,
            Position,
            Rotation,
            Scale
        }

        /// <summary>
        /// The flags combine, so XZ_Axis selects X and Z; RandomVector tests each bit separately.
        /// </summary>
        [Flags]
        public enum Axis
        {
            X_Axis = 1 << 0,
            Y_Axis = 1 << 1,
            Z_Axis = 1 << 2,
            XY_Axis = X_Axis | Y_Axis,
            XZ_Axis = X_Axis | Z_Axis,
            YZ_Axis = Y_Axis | Z_Axis,
            XYZ_Axis = X_Axis | Y_Axis | Z_Axis
        }

        public Type m_Type;

        public bool m_Loop;

        public bool m_Sway;

        public Axis m_Axis = Axis.XYZ_Axis;

        /// <summary>
        /// Random values are drawn between a range's x and y; m_Range2 is only used when m_Sway
        /// makes draws alternate between the two.
        /// </summary>
        public Vector2 m_Range1;
        public Vector2 m_Range2;

        public float m_Time;

        public float m_Speed;

        /// <summary>
        /// Time.time of the last target draw; Init sets it only for looping entries, the only ones
        /// the component's Update advances.
        /// </summary>
        private float m_Timer;

        private bool m_FirstRange = true;

        private Vector2 m_TempRange;

        private Vector3 m_RandomVector;

        private Vector3 m_InitialPosition;
        private Quaternion m_InitialRotation;

        // The pose this manipulation last gave the object.
        private Vector3 m_LastPosition;
        private Quaternion m_LastRotation;

        private Transform m_Object;

        public void Init(Transform i_Object)
        {
            m_Object = i_Object;
            // Run again (a pooled object handed out) on an object still where this left it: its base stays, the offset is not taken into it.
            if (m_Object.localPosition != m_LastPosition)
            {
                m_InitialPosition = m_Object.localPosition;
            }
            if (m_Object.localRotation != m_LastRotation)
            {
                m_InitialRotation = m_Object.localRotation;
            }

            if (m_Loop)
            {
                m_Timer = Time.time;
            }

            RandomVector();

            switch (m_Type)
            {
                case Type.Position:
                    // Position and rotation targets are offsets from the base pose, while scale is
                    // set absolutely.
                    m_Object.localPosition = m_InitialPosition + m_RandomVector;
                    m_LastPosition = m_Object.localPosition;
                    break;

                case Type.Rotation:
                    m_Object.localRotation = m_InitialRotation * Quaternion.Euler(m_RandomVector);
                    m_LastRotation = m_Object.localRotation;
                    break;

                case Type.Scale:
                    m_Object.localScale = m_RandomVector;
                    break;
            }
        }

        public void Update()
        {
            // With m_Time at 0 a new target is drawn every frame.
            if (Time.time - m_Timer >= m_Time)
            {
                RandomVector();
                m_Timer = Time.time;
            }

            switch (m_Type)
            {
                case Type.Position:
                    // Lerp moves a fraction m_Speed * deltaTime of the remaining distance each
                    // frame, e.g. speed 3 at 60 fps moves 5% per frame; a fraction of 1 or more
                    // snaps to the target because Lerp clamps t.
                    m_Object.localPosition =
                        Vector3.Lerp(
                        m_Object.localPosition,
                        m_InitialPosition + m_RandomVector,
                        m_Speed * Time.deltaTime);
                    m_LastPosition = m_Object.localPosition;
                    break;

                case Type.Rotation:
                    m_Object.localRotation =
                        Quaternion.Lerp(m_Object.localRotation,
                        m_InitialRotation * Quaternion.Euler(m_RandomVector),
                        m_Speed * Time.deltaTime);
                    m_LastRotation = m_Object.localRotation;
                    break;

                case Type.Scale:
                    m_Object.localScale =
                        Vector3.Lerp(m_Object.localScale,
                        m_RandomVector,
                        m_Speed * Time.deltaTime);
                    break;
            }
        }

        private void RandomVector()
        {
            if (m_Type == Type.Position || m_Type == Type.Rotation)
            {
                // Without sway m_FirstRange stays true, so only m_Range1 is used; with sway each
                // draw flips between m_Range1 and m_Range2.
                m_TempRange = m_FirstRange ? m_Range1 : m_Range2;

                if (m_Sway)
                {
                    m_FirstRange = !m_FirstRange;
                }

                float l_X = 0f;
                float l_Y = 0f;
                float l_Z = 0f;

                // Each selected axis gets its own random value; unselected axes stay 0, meaning no
                // offset or no added angle.
                if ((m_Axis & Axis.X_Axis) == Axis.X_Axis)
                {
                    l_X = UnityEngine.Random.Range(m_TempRange.x, m_TempRange.y);
                }

                if ((m_Axis & Axis.Y_Axis) == Axis.Y_Axis)
                {
                    l_Y = UnityEngine.Random.Range(m_TempRange.x, m_TempRange.y);
                }

                if ((m_Axis & Axis.Z_Axis) == Axis.Z_Axis)
                {
                    l_Z = UnityEngine.Random.Range(m_TempRange.x, m_TempRange.y);
                }

                m_RandomVector.x = l_X;
                m_RandomVector.y = l_Y;
                m_RandomVector.z = l_Z;
            }
            else
            {
                m_TempRange = m_FirstRange ? m_Range1 : m_Range2;

                if (m_Sway)
                {
                    m_FirstRange = !m_FirstRange;
                }

                // Scale draws one value shared by all selected axes, so scaling is uniform across
                // them, and unselected axes stay at 1. E.g. XZ_Axis with a draw of 1.1 gives (1.1,
                // 1, 1.1).
                m_RandomVector = Vector3.one;

                float l_Offset = UnityEngine.Random.Range(m_TempRange.x, m_TempRange.y);

                if ((m_Axis & Axis.X_Axis) == Axis.X_Axis)
                {
                    m_RandomVector.x = l_Offset;
                }

                if ((m_Axis & Axis.Y_Axis) == Axis.Y_Axis)
                {
                    m_RandomVector.y = l_Offset;
                }

                if ((m_Axis & Axis.Z_Axis) == Axis.Z_Axis)
                {
                    m_RandomVector.z = l_Offset;
                }
            }
        }
    }

    public List<Manipulation> m_Manipulations = new List<Manipulation>();

    private Transform m_Transform;

    private void Awake()
    {
        m_Transform = transform;
        for (int i = 0; i < m_Manipulations.Count; ++i)
        {
            m_Manipulations[i].Init(m_Transform);
        }
    }
    /// <summary>
    /// Re-runs Init on each entry, the same as Awake, giving the object a fresh random pose.
    /// </summary>
    private void PoolOnStart()
    {
        for (int i = 0; i < m_Manipulations.Count; ++i)
        {
            m_Manipulations[i].Init(m_Transform);
        }
    }

    private void Update()
    {
        for (int i = 0; i < m_Manipulations.Count; ++i)
        {
            // Non-looping entries are skipped, so they stay at the pose Init gave them.
            if (m_Manipulations[i].m_Loop)
            {
                m_Manipulations[i].Update();
            }
        }
    }
}

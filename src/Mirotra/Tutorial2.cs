using System.Runtime;
using UnityEngine;

/// <summary>
/// Descrição da lógica utilizada no Tutorial_2
///   - Camera gira sozinha em torno do cadeado
///   - Quando o user chega em um input do controller
///       - A camera para de girar por X segundos
///       - O user faz o que quer (preso dentro das peças)
///   - Depois do tempo a camera volta a girar
/// </summary>
namespace Mirotra
{
    public class Tutorial2 : StateMachineBehaviour<Tutorial2_States>
    {
        [Header("Tutorial 2")]
        public MirotraCameraMananger Camera;
        public float Turn;
       [NotEditable][SerializeField] private float wait;
        public float Delay = 15;

        void Start()
        {

        }

        void Update()
        {
            var delta_time = Time.deltaTime;
            switch (State)
            {
                case Tutorial2_States.Playing:
                    if (AnyInput())
                    {
                        wait = Delay;
                        animator.SetBool("Enabled", false);
                        State = Tutorial2_States.Paused;
                    }
                    else
                    {
                        var angle = Camera.Angle;
                        // Turn is per second, so with Turn 30, two seconds add 60 to the x angle.
                        angle.x += Turn * delta_time;
                        Camera.Angle = angle;
                    }
                    break;
                case Tutorial2_States.Paused:
                    // Holding the mouse button or any touch keeps resetting the countdown, so
                    // turning resumes only after Delay seconds with no input.
                    if (AnyInput())
                    {
                        wait = Delay;
                    }
                    if (wait <= 0)
                    {
                        animator.SetBool("Enabled", true);
                        State = Tutorial2_States.Playing;
                    }

                    break;
            }

            // This runs after the switch, so the countdown reaches zero here and the Paused check
            // resumes turning on the next frame. It never goes below zero.
            wait = Mathf.Max(wait - delta_time, 0);
        }

        private bool AnyInput()
        {
            return Input.GetMouseButton(0) || Input.touchCount > 0;
        }

        protected override void OnStateChanged(Tutorial2_States current, Tutorial2_States next)
        {
        }

        public void Solve() => State = Tutorial2_States.Stoped;
    }
}

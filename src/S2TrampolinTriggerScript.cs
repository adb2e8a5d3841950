using UnityEngine;
using System;

// Значимые показате лиэтого скрипта: 
// 1. trampolinForce - сила отталкивания
// 2. moveDownPerFrame - скорость возврата в позицию по умолчанию
// 3. maxMoveDown - до какой степени можно сжать батут

public class S2TrampolinTriggerScript : MonoBehaviour 
{
    /// <summary>
    /// After a launch, new collisions are ignored and the bounce is delayed for this many physics
    /// steps.
    /// </summary>
    private const int FRAMES_FOR_COLLISION_TIME_OUT = 2;

    public float moveDownPerFrame = 0.02f;
    public float maxMoveDown = 0.1f;
    public float trampolinForce = 600;
    public Transform trampolinBase;
    public Transform fixedShootObjectPosition; // Куда принудительно перемещается объект после прыжка
    public bool resetBouncerVelocity; // Необходимо ли обнулять скорость объекта перед запуском с батута

    private Vector3 savedPosition;
    /// <summary>
    /// Only one landing object is tracked; a later collision before launch replaces it.
    /// </summary>
    private Transform bouncer; // Объект, который творит deformation эффект спортивной кровати
    private int waitFramesTillNextCollision; // Следующий коллижн в прыгуне может учитываться только спустя какое-то время
    private AudioSource trampolinAudio;

    private readonly Color trampolinJumpDirectionColor = new Color(0f, 1f, 1f, 1f);

	// Use this for initialization
	void Start () 
    {
        savedPosition = transform.position;
        trampolinAudio = GetComponent<AudioSource>();
        bouncer = null;
	}

    // Запоминаем текущую позицию батута как позицию по умолчанию
    public void SavePosition()
    {
        savedPosition = transform.position;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (waitFramesTillNextCollision <= 0)
        {
            // Only objects tagged Player, GravBox or Enemy with a non-trigger rigidbody can be
            // launched.
            if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "GravBox" || collision.gameObject.tag == "Enemy")
            {
                if (collision.rigidbody != null && !collision.collider.isTrigger)
                {
                    bouncer = collision.transform;

                    // Принудительное приземление, если мы выстрелили из пушки
                    var activeController = bouncer.GetComponent<PlayerControlScript>();
                    if (activeController != null)
                    {
                        activeController.PlayerForceLand();
                    }
                }
            }
        }
    }

	public void OnDrawGizmos()
	{
		Gizmos.color = trampolinJumpDirectionColor;
        Vector3 direction = transform.position - trampolinBase.position;
        direction.Normalize();
        Gizmos.DrawLine(trampolinBase.position, trampolinBase.position + direction);
	}

    void FixedUpdate()
    {
        // Если N количество раз срабатывал OnCollisionEnter, то еще N раз не реагируем на OnCollisionEnter (чтобы не пропускало сквозь землю,
        // т.к. физика стала дерганной)
        if (waitFramesTillNextCollision <= 0 && bouncer != null)
        {
            // Manhattan distance from the base; while above maxMoveDown the bed sinks toward the
            // base by moveDownPerFrame each step. With 0.02 per step, a bed 0.2 from its base
            // reaches 0.1 in five steps.
            if ((Math.Abs(this.transform.position.x - trampolinBase.position.x) + Math.Abs(this.transform.position.y - trampolinBase.position.y)) > maxMoveDown)
            {
                // Проигрывария звук
                if (trampolinAudio != null && trampolinAudio.isPlaying == false)
                {
                    trampolinAudio.Play();
                }

                Vector3 between = trampolinBase.position - transform.position;
                between.Normalize();
                // z is kept so the bed never changes depth.
                transform.position = new Vector3(this.transform.position.x + between.x * moveDownPerFrame, this.transform.position.y + between.y * moveDownPerFrame, transform.position.z);
            }
            else
            {
                // When the bed is pressed far enough, it snaps back to the saved position and
                // launches along base-to-bed.
                waitFramesTillNextCollision = FRAMES_FOR_COLLISION_TIME_OUT;
                this.transform.position = savedPosition;

                // Direction is taken after restoring the position, so launches always follow the
                // rest pose's axis.
                Vector3 between = transform.position - trampolinBase.position;
                between.Normalize();

                // H motion fix
                if (fixedShootObjectPosition != null)
                {
                    bouncer.position = new Vector3(fixedShootObjectPosition.position.x, fixedShootObjectPosition.position.y, bouncer.position.z);
                }

                // Небольшая поправка для баунсов
                if (resetBouncerVelocity)
                {
                    // Assumes the bouncer still has a rigidbody, as checked when it landed.
                    bouncer.rigidbody.velocity = Vector3.zero;
                }

                var activeController = bouncer.GetComponent<PlayerControlScript>();
                if (activeController != null)
                {
                    activeController.PlayerForceJump(between, trampolinForce, true, PlayerControlScript.ForceJumpObject.Trampolin);
                }
                else if (bouncer.rigidbody != null)
                {
                    bouncer.rigidbody.AddForce(between * trampolinForce);
                }

                // Clearing the bouncer ends the press; nothing moves until another landing after
                // the timeout.
                bouncer = null;
            }
        }
        else if (waitFramesTillNextCollision > 0)
        {
            waitFramesTillNextCollision--;
        }
    }
}

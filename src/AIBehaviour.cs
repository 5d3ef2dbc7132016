using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using LostPolygon.SwiftShadows;

//Defines character behavior using a FSM with Idle, Walking, Combat and Dead states
public class AIBehaviour : MonoBehaviour {
    //Finite state machine (FSM) for selecting the right state to be executed
    public enum States {IDLE, SEARCHING, CHASING, ATTACKING, DEAD};

    [Header("Identity")]
    public int Row; //Row in matrix grid
    public int Column; //Column in matrix grid
    public Teams Team; //Character's team
    public CharacterTypes CharType; //Type or name of enemy

    [Header("AI Properties")]
    public States AIState;  //Current NPC state
    public float AIUpdateDelay = 0.05f; //Delay between updates

    //Body references
    private Transform Self; //Body transform
    private Animator Anim; //Animator components for animations
    private SwiftShadow Shadow; //Simple char shadow with SwiftShadow
    
    //Script references
    private WaitForSeconds UpdateDelay; //WaitForSecond for FSM
    private WaitForSeconds AttackDelay_c; //WaitForSeconds for Weapon Use
    private AIWeapon Weapon; //Weapon script
    private SkinnedMeshRenderer[] Meshes; //Body meshes

    //Grid reference
    private MatrixGrid MG;

    //Focus values
    public float VerifyTime; //Time for verifying attackers status
    private bool IsIdle;  //Shows if it's on idle
    private bool IsSearching; //Shows if it's search for target
    private bool IsChasing; //Shows if it's moving towards the target
    private bool IsAttacking; //Shows if it's attacking a target
    private bool AttackStarted; //Prepares an attack on target

    //AI target references
    public float distanceToTarget; //Distance to target
    private Vector3 directionToTarget; //Direction to target
    public float angleToTarget; //Angle betweent the npc and the target
    private int AttackStateIndex; //Index to select the right attack animation introduced

    //Timers
    private float IdleTime; //Time not moving while in idle
    public float AttackTime; //Time not attacking while in attack
    private float AttackAnimTime; //Timer for while using close attack animation


    public float HP = 100f; //HP (health points)
    public int Damage = 100; //Damage in weapon attack (modified by weapon script)
    public float MoveSpeed = 100f; //Max speed for movement
    public float RotateSpeed = 100f; //Speed for rotation
    public float Accuracy = 100f; //For future implementation
    //Object spawned when dead
    [Header("Attributes")]
    public GameObject DeadReplacement;

    [Header("Attack Behaviour")]
    [Range(0f, 5000f)]
    public float AttackRange = 50f; //Range to start using weapon
    public float MinAttackDelay = 1f; //Minimum delay for attacks (Min value for close range weapons)
    public float MaxAttackDelay = 5f; //Maximum delay for attack (Max value for close range weapons)
    private float AttackDelay = 1f; //Temporal delay for attack (Interval between attacks)
    public int MaxAttackers = 3; //How many AI can attack this NPC. If the max is reached, the NPC has to wait you are a target (This is to prevent the crowding effect)
    public int CurrentAttackers; //For displaying purposes only
    public AIBehaviour TargetAI_B; //Target selected from attackers list
    public List<AIBehaviours> AIAttackers; //List of enemigos that have selected this AI as their target
    public Transform TargetAI_T; //For focusing the attack towards the target

    [Header("Animator States")]
    public string IdleState = "IDLE";
    public string ChaseState = "CHASE";
    public string AttackState = "ATTACK 1";
    public string GetHitState = "GET HIT";
    public string DeathState = "DEATH 1";

    private bool IsAlive = true; //Shows if the NPC is alive or not
    
    //Pathfinding
    private AIPath Path;
    private Seeker AISeeker;
    private bool TargetState;

    /// <summary>
    /// Start forces every delay and speed to fixed values, so Inspector values for MinAttackDelay
    /// and MaxAttackDelay are replaced by 2 and 5 here.
    /// </summary>
    void Start() {
        gameObject.AddComponent<AIMovement>();

        //Load basic animation Component
        Self = GetComponent<Transform>();
        Anim = GetComponent<Animator>();
        // These overwrite the Inspector state names, so the animator must contain states named
        // exactly "Attack 1" and "Death 1".
        AttackState ="Attack 1";
        DeathState ="Death 1";
        MinAttackDelay = 2f;
        MaxAttackDelay = 5f;
        
        //Weapon is in a second level script so it has to be loaded here
        Weapon = GetComponent<AIWeapon>();
        
        //Load skeletal body meshes for recoloring purposes
        Meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        
        //Matrix grid reference for borrowing function IsLastCharacter
        MG = FindObjectOfType<MatrixGrid>();

        //Load SwiftShadow
        Shadow = GetComponentInChildren<SwiftShadow>(); //Class in charge of simple projected shadows

        //Chache wait for seconds for optimization
        UpdateDelay = new WaitForSeconds(AIUpdateDelay);
        
        // The random delay is drawn once and cached, so each character keeps one fixed delay for
        // its lifetime.
        AttackDelay_c = new WaitForSeconds(Random.Range(MinAttackDelay, MaxAttackDelay));
        
        //Add presence to character lists for other AIs to know they exist
        BattleManager.Instance.AddToList(Team, this, Self);

        //Pathfinding
        Path = GetComponent<AIPath>();
        AISeeker = GetComponent<Seeker>();
        // Pathing stays off until a target is chosen; StartMovement turns searching and moving on.
        Path.canSearch = false;
        Path.canMove = false;
        Path.speed = MoveSpeed;
        Path.rotationSpeed = RotateSpeed;
        AISeeker.drawGizmos = false;

        //Initialize the AI behaviour
        StartCoroutine(InitializeAI());
    }
   
    //Initialize main behaviour
    private IEnumerator InitializeAI() {
        InitialAttributes(); //Load initial attributes
        Weapon.InitializeWeapon(); //Initialize weapon
        ChangeNPCState(States.IDLE); //Start AI on idle
        // Waiting 3.5 to 4 seconds before the FSM starts gives every character time to register
        // with BattleManager before anyone searches for targets.
        yield return new WaitForSeconds(Random.Range(3.50f, 4f)); //Last validation before allowing entering FSM
        StartCoroutine(FSM()); //Start FSM
    }
    
    //Initialize all basic attributes for the AI
    private void InitialAttributes() {
        //Change layer according to team and set the name of the the target
        //The name of the target is for the weapons to know which team attack
        switch(Team) {
            case Teams.TEAM_A:
                // Layers 8 and 9 must match the "TeamA" and "TeamB" layer names, because
                // ProjectileWeapon hardcodes the same numbers for non-explosive bullets.
                gameObject.layer = 8;
                Weapon.TargetMask = "TeamB";
            break;
            case Teams.TEAM_B:
                gameObject.layer = 9;
                Weapon.TargetMask = "TeamA";
            break;
        }
        
        //Change team color on skeletal meshes
        if(gameObject.transform.Find("Body")) {
            gameObject.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().material = BattleManager.Instance.ChangeTeamColor(Team ,CharType);
        }
    }
    
    //Finite State Machine
    private IEnumerator FSM() {
        // The loop ends once Dead clears IsAlive, and DeadOperations also stops all coroutines.
        while(IsAlive) {
            //States are designed in enum so there is a simple way of changes states in FSM
            switch(AIState) {
                case States.IDLE:
                    Idle();
                break;
                case States.SEARCHING:
                    Searching();
                break;
                case States.CHASING:
                    Chasing();
                break;
                case States.ATTACKING:
                    Attacking();
                break;
                case States.DEAD:
                    Dead();
                break;
            }

            // Each pass waits AIUpdateDelay seconds of scaled time; at the default 0.05 the 0.1
            // added to timers per tick runs those timers about twice as fast as real seconds.
            yield return UpdateDelay;
        }
    }

    ///////////////////////////////////////STATES/////////////////////////////////////

    //IDLE state
    private void Idle() {
        //Remove target
        TargetAI_T = null; 
        TargetAI_B = null;

        UpdateAnimator(IdleState);
        ChangeNPCState(States.IDLE);

        //Staying still for 2 seconds and start looking for targets
        IdleTime += 0.1f;
        if(IdleTime >= 2f) {
            IdleTime = 0f;
            ChangeNPCState(States.SEARCHING);
        }
    }
    
    //SEARCHING state
    private void Searching() {
        UpdateAnimator(IdleState);
            
        if(TargetAI_B == null) {
            //Find and return the nearest NPC and his Transform
            RefreshAttackersList(); //Clean null references
            
            // LookForTarget fills TargetAI_T first, and TargetAI_B is read from it here, so the
            // order matters.
            if(LookForTarget()) {//Look for enemies
                TargetAI_B = TargetAI_T.GetComponent<AIBehaviour>(); //Get enemy
                // Registering with the target is what lets the target count its attackers and
                // refuse to take on more.
                TargetAI_B.AssignAttacker(Self, this); //Assign yourself as one of the AI's attacker
                StartMovement(TargetAI_T); //Start moving towards the target
                ChangeNPCState(States.CHASING); //Start chasing
            }
            else {
                StopMovement(); //Stop movement
                ChangeNPCState(States.IDLE); //Stop searching and remain idle
            }
        }
    }

    //CHASING state
    public void Chasing() {
        if(TargetAI_B != null) {
            UpdateAnimator(ChaseState); //Activate run animation

            // DistanceToTarget returns a squared distance, so AttackRange is compared as a squared
            // value: a range of 50 means about 7.07 world units.
            if(DistanceToTarget() > AttackRange && TargetAI_B != null) {//If enemy is too far and is not null
                ChangeNPCState(States.CHASING);
                VerifyTime += 0.1f;

                //Every 3 seconds validate if there are less attackers than the assigned attackers (MaxAttackers)
                if(VerifyTime >= 3f) {
                    VerifyTime = 0f;
                    if(!VerifyTargets()) { ResetSearch(); }
                }
            }
            else if(DistanceToTarget() <= AttackRange && TargetAI_B != null) { //If the NPC is near enough
                StopMovement(); //Stop chasing
                UpdateAnimator(IdleState); //Set idle so he will be completly focused on attacking
                ChangeNPCState(States.ATTACKING);
            }
            else if(TargetAI_B == null) {//If the NPC died or reference has been cleaned
                StopMovement(); //Stop movement
                ChangeNPCState(States.SEARCHING);
            }
        }
        else {
            StopMovement(); //Stop movement
            ChangeNPCState(States.SEARCHING);
        }
    }
    
    //ATTACKING state
    private void Attacking() {
        if(TargetAI_T != null) {
            if(DistanceToTarget() <= AttackRange) { //If enemy is near enough to start attacking 
                // The dot product between facing and direction is 1 when facing the target head
                // on; 0.9 allows roughly 25 degrees of error.
                if(LookAtTarget() > 0.9f) {//Once the NPC is oriented to the enemy begin attack
                    if(TargetAI_T && TargetAI_B) {//Only attack if the target exists
                        AttackTime += 0.1f; //Count time since last attack
                        //Start attack animation moments before attacking
                        if (AttackTime / AttackDelay > 0.85) {
                            UpdateAnimator(AttackState);
                        }

                        if(AttackTime >= AttackDelay) { //If time since last attack is greater or equal to the attack delay: Attack enemy 
                            AttackTime = 0f;
                            // A new random delay is drawn after every attack, between
                            // MinAttackDelay and MaxAttackDelay.
                            AttackDelay = Random.Range(MinAttackDelay, MaxAttackDelay);
                            Weapon.FireWeapon(); //Attack enemy

                            //Keep monitoring attackers numbers
                            if(!VerifyTargets()) {
                                ResetSearch();
                            }
                        }
                    }
                    else { //Stay idle if the target doesn't exist
                        StopMovement();
                        ChangeNPCState(States.SEARCHING);
                    }
                }
            }
            else if(DistanceToTarget() > AttackRange) { //If enemy is too far resume movement towards him
                StartMovement(TargetAI_T);
                ChangeNPCState(States.CHASING);
            }
        }
        else { //Stay idle if the target doesn't exist
            StopMovement();
            ChangeNPCState(States.SEARCHING);
        }
    }

    //Access receive damage function
    public void ReceiveDamage(float DamageAmount) {
        // Hits on a character already at 0 HP only put it back into DEAD, and Dead itself runs
        // just once.
        if(HP <= 0f) {
            ChangeNPCState(States.DEAD);
        }//Return if the NPC is already dead
        else {
            // Damage that would bring HP to 0 or below sets HP to exactly 0 and no hit animation
            // plays.
            if((HP - DamageAmount) > 0f) {//Substract Damage, activate hit animation and set the result in HP 
                HP -= DamageAmount;
                UpdateAnimator(GetHitState);
            }//If the NPC has only a few health points then HP will be set to 0f and then the NPC will be dead
            else {//NPC HP reaches 0 and then dies
                HP = 0f;
                ChangeNPCState(States.DEAD);
            }
        }
    }
    
    //DEAD state
    private void Dead() {
        //Block movement
        //Set all character features as inoperative (attack, movement, etc)
        if(IsAlive) {
            IsAlive = false;
            if(TargetAI_B) {
               TargetAI_B.RemoveAttacker(this);
            }
            BattleManager.Instance.RemoveFromList(Team, this); //Remove the NPC from the team list
            MG.RemoveFromGrid(Row, Column, Team); //Remove NPC from grid system
            DeadOperations(); //Do dead operations (remove components, restrict mov and attack, play death animation)
        }
    }

    //Dead operations to avoid behaviour
    private void DeadOperations() {
        StopAllCoroutines(); //Stop update coroutine
        Destroy(GetComponent<Collider>()); //Avoid collisions
        Destroy(Shadow.gameObject); //Remove shadow
        Destroy(Weapon); //Avoid more attacks
        Destroy(Path);
        Destroy(AISeeker);
        Destroy(GetComponent<CapsuleCollider>()); //Avoid getting detected
        Destroy(GetComponent<Pathfinding.RVO.RVOController>()); //Stop colliding with other enemies

        // The action camera is used only when this death leaves the team on its last character.
        if(MG.IsLastCharacter(Team)) {
            MG.ActivateActionCam(Self); //Focus the action camera on the last character
        }

        UpdateAnimator(DeathState); //Die
        // Only this component is removed, so the body with its death animation stays in the scene.
        Destroy(this); //Stop component
    }

    ////UTILS////

    ///ATTACKS UTILS///
    //Look for a target
    private bool LookForTarget() {
        TargetAI_T = null; //TargetAI object is null 
        TargetAI_B = null;//TargetAI_B is null too
        
        // The last argument is true when this character already has attackers, so the
        // BattleManager search can take that into account.
        if(AIAttackers.Count == 0) { //If there are no attackers
            TargetAI_T = BattleManager.Instance.FindNearestNPC(Team, Self, this, false);//Find a enemy to attack            
        }
        else {
            TargetAI_T = BattleManager.Instance.FindNearestNPC(Team, Self, this, true); //Find a enemy to attack
        }
        return (TargetAI_T != null) ? true : false; //Returns if it has been assign an enemy to attack or not
    }
    
    //Assign attacker to a target
    public void  AssignAttacker(Transform Attacker_Transform, AIBehaviour Attacker_Behaviour) {
        // Every call adds an entry, so assigning the same attacker twice also counts it twice.
        AIAttackers.Add(new AIBehaviours(Attacker_Behaviour, Attacker_Transform));
        CurrentAttackers += 1;
    }

    //Refresh attacker list looking for null new targets
    private void RefreshAttackersList() {
        //Erase old target references
        TargetAI_B = null;
        TargetAI_T = null;

        //Null references will be removed from the list
        for(int i = 0; i < AIAttackers.Count; i++) {
            if(AIAttackers[i].AI == null || AIAttackers[i].AITransform == null) {
                // After a removal the loop stops and the method calls itself again, which avoids
                // skipping the element that shifted into index i.
                AIAttackers.RemoveAt(i);
                DecreaseAttacker(); //Update attackers without using .count
                
                //Refresh again
                RefreshAttackersList();
                break;
            }
        }
    }
    
    //Remove AI
    public void RemoveAI() {
        BattleManager.Instance.RemoveFromList(Team, this); //Remove the NPC from the team list
        Destroy(gameObject);
    }

    //Reset target search
    private void ResetSearch() {
        TargetAI_B.RemoveAttacker(this);
        TargetAI_B = null;
        TargetAI_T = null;
        ChangeNPCState(States.SEARCHING);
    }

    //Verify target
    private bool VerifyTargets() {
        // With no attackers the current target is always kept.
        if(AIAttackers.Count == 0) {
            TargetState = true;
        }
        else {
            for (int i = 0; i < AIAttackers.Count; i++) {
                // The current target is kept when it is one of the attackers.
                if(AIAttackers[i].AI.Equals(TargetAI_B)) {
                    TargetState = true;
                    break;
                }
                else {
                    TargetState = false;
                }
            }
        }
        return TargetState;
    }
    
    //Remove an attacker from the attacker list
    public void RemoveAttacker(AIBehaviour Attacker) {
        for (int i = 0; i < AIAttackers.Count; i++) {
            // The loop keeps going after a removal, so the element that shifts into index i is
            // skipped on that pass.
            if(AIAttackers[i].AI.Equals(Attacker)) {
                AIAttackers.RemoveAt(i);
                CurrentAttackers -= 1;
            }
        }
    }

    //Distance to target
    private float DistanceToTarget() {
        if(TargetAI_T != null || TargetAI_B != null) {
            directionToTarget = TargetAI_T.position - Self.position;
            // This is the squared distance, which avoids a square root; AIWeapon.TargetOffset
            // reads this same squared value.
            distanceToTarget = directionToTarget.sqrMagnitude;
            return distanceToTarget;
        }
        // With no target the distance is 0, so the caller reads that as being in attack range.
        return 0;
    }
    
    //Look at the target
    private float LookAtTarget() {
        Quaternion LookRotation = Quaternion.LookRotation(TargetAI_T.position - Self.position);
        // With a factor of 500 the lerp parameter is above 1 at normal frame rates, so the turn is
        // close to instant.
        Self.rotation = Quaternion.Lerp(Self.rotation, LookRotation, Time.deltaTime * 500);

        Vector3 Direction = (TargetAI_T.position - Self.position).normalized;
        
        angleToTarget = Vector3.Dot(Direction, Self.forward);
        
        return angleToTarget;
    }

    ///MOVEMENT UTILS///
    public void StartMovement(Transform Target) {
        Path.target = Target;
        Path.canSearch = true;
        Path.canMove = true;
    }

    public void StopMovement() {
        Path.target = null;
        Path.canSearch = false;
        Path.canMove = false;
        AISeeker.ReleaseClaimedPath();
        // Releasing and cancelling the path request keeps the Seeker from delivering an old path
        // after the target was cleared.
        AISeeker.CancelCurrentPathRequest(true);
    }
    
    ///OTHER UTILS///
    //Change NPC State
    private void ChangeNPCState( States CurrentState) {
        if(!AIState.Equals(CurrentState)) {
            AIState = CurrentState;
        }
    }

    //Change NPC animation
    void UpdateAnimator(string State) {
        // Only the strings "Damage" and "Death" use the animator triggers; the default names "GET
        // HIT" and "Death 1" go through Play.
        if(State.Equals("Damage")) { //Damage animation has right priority, skipping any animation in the moment
            Anim.SetTrigger("Damage");
        }
        else if(State.Equals("Death")) { //Death animation overwrite always the current animation
            Anim.SetTrigger("Death");
        }
        else if(!Anim.GetCurrentAnimatorStateInfo(0).IsName(State)) { //Begin animation only if the character isn't excecuting the animation
            Anim.Play(State);
        }
    }

    //Decrease attacker
    void DecreaseAttacker() { //Counter is kept separately from the list size
        // The counter never goes below 0, even if it falls out of step with the list.
        if(CurrentAttackers <= 0) { //Make sure it doesn't end with negative numbers
            CurrentAttackers = 0;
            return; 
        }
        CurrentAttackers -= 1;
    }
}

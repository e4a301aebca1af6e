/// <summary>
/// Tracks a skill score that rises on checkpoints and drops on deaths, clamped between minSkill and
/// maxSkill, and maps it to a World difficulty factor. Checkpoints apply the new factor at once.
/// Deaths only mark it pending, and NotifyOfSpawn applies it on the next spawn. Init must run
/// first, because it sets the bounds that the clamps and divisions use.
/// </summary>
public class SkillMeter
{
    private const float SKILL_INC = 0.5f;
    private const float SKILL_DEC = -3.0f;
    private const int MIN_SKILL = -2;
    private const int MAX_SKILL = 5;
    private const int START_SKILL = 0;

    private const float NEGATIVE_DIFFICULTY = 0.35f;
    private const float POSITIVE_DIFFICULTY = 0.5f;

    private int minSkill;
    private int maxSkill;
    private float skill;
    private bool waitingOnRespawn = false;
	
	public void Init() {
        // Expert mode pins both bounds at 5, so skill stays 5 and the factor is always 1 + 1*0.5 =
        // 1.5.
        if (UserSettings.I.expert)
        {
            minSkill = MAX_SKILL;
            skill = MAX_SKILL;
        }
        else
        {
            minSkill = MIN_SKILL;
            skill = START_SKILL;
        }
        maxSkill = MAX_SKILL;
        SetSkillOnWorld();
        waitingOnRespawn = false;
    }
    
    public void NotifyOfDeath() {
        skill += SKILL_DEC;
        if (skill < minSkill)
        {
            skill = minSkill;            
        }
        SetSkillOnWorldOnRespawn();
    }

    public void NotifyOfCheckpoint()
    {
        skill += SKILL_INC;
        if (skill > maxSkill)
        {
            skill = maxSkill;
        }
        SetSkillOnWorld();
    }

    public void SetSkillOnWorldOnRespawn()
    {
        waitingOnRespawn = true;
    }

    public void NotifyOfSpawn() 
    {
        if (waitingOnRespawn)
        {    
            float percentage;

            if (skill <= 0)
            {
                percentage = skill / (float)minSkill;
                percentage = 1 - percentage * NEGATIVE_DIFFICULTY;
            }
            else
            { 
                percentage = skill / (float)maxSkill;
                percentage = 1 + percentage *POSITIVE_DIFFICULTY;                              
            }            
            World.SetDifficultyTo(percentage);
            waitingOnRespawn = false;
        }
    }

    private void SetSkillOnWorld()
    {
        float percentage;

        // Non-positive skill scales the factor down to 0.65 at minSkill, and positive skill scales
        // it up to 1.5 at maxSkill. After one death from 0, skill -3 clamps to -2, giving 1 -
        // 1*0.35 = 0.65. One checkpoint from 0 gives 0.5/5 = 0.1, so the factor is 1.05.
        if (skill <= 0)
        {
            percentage = skill / (float)minSkill;
            percentage = 1 - percentage*NEGATIVE_DIFFICULTY;
        }
        else
        {
            percentage = skill / (float)maxSkill;
            percentage = 1 + percentage * POSITIVE_DIFFICULTY;            
        }        
        World.SetDifficultyTo(percentage);
    }
}

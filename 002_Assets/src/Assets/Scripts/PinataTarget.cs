using UnityEngine;

/// <summary>
/// The target thrown at the end of a won Ninja mission: it is no throw's target, and cut, it shows the reward group.
/// </summary>
public class PinataTarget : NinjaTarget
{
	private RewardGroupAnim m_RewardGroup = null;

	private void Awake()
	{
		SetThrowId(-1);
	}

	public void SetRewardGroup(RewardGroupAnim rewardGroup)
	{
		m_RewardGroup = rewardGroup;
	}

	public override void TargetCut()
	{
		base.TargetCut();
		m_RewardGroup.Show();
		NinjaSpawnerManager.instance.PlayVictorySound();
		NinjaSpawnerManager.instance.PlayVictorySFX();
	}
}

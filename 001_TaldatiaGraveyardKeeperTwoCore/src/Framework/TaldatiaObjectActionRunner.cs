using System;
using BepInEx.Logging;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Lets the player walk to a placed object and perform an action there. The walk or the
/// action is stopped when the game takes control of the player.
/// </summary>
internal sealed class TaldatiaObjectActionRunner : IDisposable
{
	private const string _obstacleLayer = "Obstacle";
	private const float _searchRadius = 1.5f;
	private const float _objectReach = 1f;
	private const float _hintAbove = 0.5f;
	private const double _giveUpWalkMinutes = 30d;

	private readonly TaldatiaFrameworkPlugin _owner;
	private readonly TaldatiaObjectAction _action;
	private readonly TaldatiaInteractionHint _hint;
	private readonly Collider[] _hits = new Collider[32];

	private int _mask;
	private IDisposable _control;
	private IDisposable _walk;
	private double _until;
	private bool _walking;
	private bool _acting;

	internal TaldatiaObjectActionRunner(TaldatiaFrameworkPlugin owner, TaldatiaObjectAction action)
	{
		_owner = owner;
		_action = action;
		_hint = new TaldatiaInteractionHint();
	}

	/// <summary>
	/// Null outside the world, so no body is guessed at.
	/// </summary>
	private static PlayerController Player
		=> MainGame.Instance != null ? MainGame.PlayerController : null;

	internal void Tick()
	{
		if (!TaldatiaGame.IsInGame || Player == null)
		{
			Stop();
			_hint.Hide();
			return;
		}
		if (_walking || _acting)
		{
			if (TaldatiaPlayerControl.IsTakenByGame())
				Stop();
			else if (TaldatiaClock.Minutes >= _until)
			{
				bool acting = _acting;
				Stop();
				if (acting)
				{
					Action finished = _action.OnFinished;
					if (finished != null)
						TaldatiaSafe.Run(finished, _owner.PluginLogger, "object action finished");
				}
			}
			_hint.Hide();
			return;
		}
		if (!CanStart() || !TryFindObject(out Vector3 at) || !AllowedByMod())
		{
			_hint.Hide();
			return;
		}
		_hint.Show(at, LLBase.L(_action.HintKey));
		if (TaldatiaInput.IsDownInGame(GameKey.Interaction))
			WalkOver();
	}

	/// <summary>
	/// Hands the player back: the animation goes back to idle, the facing is reset and the
	/// control taken for the walk is given back.
	/// </summary>
	internal void Stop()
	{
		_walk?.Dispose();
		_walk = null;
		if (!_walking && !_acting)
			return;
		PlayerController player = Player;
		if (player != null)
		{
			player.View.PlayerAnimation.SetState(AnimationState.Idle);
			TaldatiaPlayerControl.ReleaseFacing(player);
		}
		_walking = false;
		_acting = false;
		_control?.Dispose();
		_control = null;
	}

	public void Dispose()
	{
		Stop();
		_hint.Hide();
	}

	private static bool CanStart()
	{
		return !TaldatiaUI.IsScreenFading && TaldatiaInput.PlayerHasControl
			&& !TaldatiaInput.GameHasInteraction;
	}

	private void WalkOver()
	{
		_walking = true;
		_until = TaldatiaClock.Minutes + _giveUpWalkMinutes;
		// Taken before any movement, so the action cannot be started twice and no other
		// mod can move the player while acting.
		_control?.Dispose();
		_control = _owner.Player.TakeControl();
		_walk = TaldatiaPlayerSlide.Start(StandAt(TaldatiaPlayer.Position.y), Begin, _owner.PluginLogger, false, _searchRadius);
	}

	private void Begin()
	{
		PlayerController player = Player;
		if (player == null)
			return;
		_walk = null;
		_walking = false;
		_acting = true;
		_until = TaldatiaClock.Minutes + _action.GameMinutes;
		player.PhysicalBody.SetFacingDirection(_action.Facing.ConvertToVector2XZ());
		player.PhysicalBody.SetDirectionLock(false);
		player.View.PlayerAnimation.SetState(_action.Animation);
		Action started = _action.OnStarted;
		if (started != null)
			TaldatiaSafe.Run(started, _owner.PluginLogger, "object action started");
	}

	/// <summary>
	/// A mod that provides the object can refuse a turn it would rather not take.
	/// </summary>
	private bool AllowedByMod()
    {
        Func<bool> check = _action.CanPerform;
        if (check == null)
            return true;
        bool allowed = false;
        TaldatiaSafe.Run(() => allowed = check(), _owner.PluginLogger, "object action can perform");
        return allowed;
    }

	/// <summary>
	/// Finds the object by the name of a collider's transform or one of its parents.
	/// </summary>
	private bool TryFindObject(out Vector3 hintAt)
	{
		hintAt = default;
		if (_mask == 0)
		{
		    int layer = LayerMask.NameToLayer(_obstacleLayer);
		    _mask = layer >= 0 ? 1 << layer : -1;
		}
		Vector3 player = TaldatiaPlayer.Position;
		Vector3 stand = StandAt(player.y);
		int count = Physics.OverlapSphereNonAlloc(player, _searchRadius, _hits, _mask,
			QueryTriggerInteraction.Collide);
		for (int index = 0; index < count; index++)
		{
			Collider hit = _hits[index];
			if (!IsPartOfObject(hit.transform))
				continue;
            if (TaldatiaWorld.FlatDistance(hit.ClosestPoint(stand), stand) > _objectReach)
                continue;
			Bounds bounds = hit.bounds;
			hintAt = new Vector3(bounds.center.x, bounds.max.y + _hintAbove, bounds.center.z);
			return true;
		}
		return false;
	}

	private Vector3 StandAt(float y) => new(_action.Stand.x, y, _action.Stand.z);

	private bool IsPartOfObject(Transform hit)
	{
		for (Transform transform = hit; transform != null; transform = transform.parent)
			if (transform.name.StartsWith(_action.ObjectName, StringComparison.Ordinal))
				return true;
		return false;
	}
}

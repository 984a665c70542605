// The carrier's AI actions. Platformer_FlyingAI runs Patrol, Rest and Die; Attack is not needed.
public enum AI_Action {
	Patrol,
	Rest,
	Die,
	Attack
}

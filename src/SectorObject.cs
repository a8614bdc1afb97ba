/*
 * One sector of a game field: the part of the track the model flies in a round.
 */
public class SectorObject {

	public bool sectorCompleted = false;
}

// A decal stays Normal on the board until it is kicked off once.
public enum DecalStatus {
	Normal,
	Kicked
}

// A decorative object stays Normal on the board until it is kicked off once.
public enum DecorativeObjectStatus {
	Normal,
	Kicked
}

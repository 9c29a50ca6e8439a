namespace tk2dRuntime {
    /// <summary>
    /// Interface used to signal that a sprite collection is to be forcibly built.
    /// </summary>
    public interface ISpriteCollectionForceBuild {
        /// <summary>
        /// Gets a value indicating whether this <see cref="tk2dRuntime.ISpriteCollectionForceBuild"/> uses sprite collection.
        /// </summary>
        /// <returns><c>true</c> if uses sprite collection; otherwise, <c>false</c>.</returns>
        /// <param name="spriteCollection">The sprite collection to test against.</param>
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

        /// <summary>
        /// Forces building of this sprite collection.
        /// </summary>
        void ForceBuild();
    }
}

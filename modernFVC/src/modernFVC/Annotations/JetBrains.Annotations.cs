namespace modernFVC.Annotations {
  /// <summary>
  /// Indicates that marked expression should be checked for certain value, or not null condition.
  /// </summary>
  public enum AssertionConditionType {
    /// <summary>Indicates that marked expression should be <see langword="true"/>.</summary>
    IS_TRUE = 0,

    /// <summary>Indicates that marked expression should be <see langword="false"/>.</summary>
    IS_FALSE = 1,

    /// <summary>Indicates that marked expression should be <see langword="null"/>.</summary>
    IS_NULL = 2,

    /// <summary>Indicates that marked expression should not be <see langword="null"/>.</summary>
    IS_NOT_NULL = 3
  }

  /// <summary>
  /// Specifies types of actions performed on a collection.
  /// </summary>
  [System.Flags]
  public enum CollectionAccessType {
    /// <summary>Denotes that there is no action to perform on a collection.</summary>
    None = 0,

    /// <summary>Denotes ONLY read access on an item in a collection e.g. checking for containment, not actually retrieving an item.</summary>
    Read = 1,

    /// <summary>
    /// Denotes that item of a collection is getting modified (for example, using an indexer
    /// property setter).
    /// </summary>
    ModifyExistingContent = 2,

    /// <summary>
    /// Content of collection is updated (e.g. using Add(), Insert(), Remove() methods) and not merely its items are being accessed or modified.
    /// </summary>
    UpdatedContent = 6
  }

  /// <summary>
  /// Specifies what is considered not used implicitly and should be highlighted
  /// </summary>
  [System.Flags]
  public enum ImplicitUseKindFlags {
    /// <summary>
    /// Combination of access, assignment and instantiation with fixed constructor signature
    /// </summary>
    Default = 7,

    /// <summary>
    /// Only entity marked with attribute considered used
    /// </summary>
    Access = 1,

    /// <summary>
    /// Indicates implicit assignment to the member
    /// </summary>
    Assign = 2,

    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,

    /// <summary>
    /// Indicates implicit instantiation of a type without a fixed constructor signature
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8
  }

  /// <summary>
  ///     <para>Specify what is considered to be used implicitly when marked with
  ///     an implicit use attribute.</para>
  /// </summary>
  [System.Flags]
  public enum ImplicitUseTargetFlags {
    /// <summary>
    /// Same as <see cref="Itself"/>
    /// </summary>
    Default = 1,

    /// <summary>
    /// Entity marked with attribute considered used
    /// </summary>
    Itself = 1,

    /// <summary>
    /// Members of entity marked with attribute are considered used
    /// </summary>
    Members = 2,

    /// <summary>
    /// Entity marked with attribute and all its members considered used
    /// </summary>
    WithMembers = 3
  }
}

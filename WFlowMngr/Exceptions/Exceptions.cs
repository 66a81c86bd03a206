/*
 * Exception types that name specific rule failures in the workflow data, such as duplicate
 * descriptions and missing processos, passos or transitions. Each one derives directly from
 * System.Exception and has only a parameterless constructor. So Message is the framework default,
 * and callers tell the types apart by type alone. DAO_Processo creates several of them when a
 * database error message begins with a known digit prefix.
 */
namespace WFlowMngr.Exceptions
{
    using System;

    public class ExceptionAccaoDoesNotExist : Exception
    {
        public ExceptionAccaoDoesNotExist()
        {
        }

    }

    public class ExceptionAccaoHasAssociatedTransitions : Exception
    {
        public ExceptionAccaoHasAssociatedTransitions()
        {
        }

    }

    public class ExceptionActionAssociationDoesNotExist : Exception
    {
        public ExceptionActionAssociationDoesNotExist()
        {
        }
    }

    public class ExceptionAssociationAlreadyExists : Exception
    {
        public ExceptionAssociationAlreadyExists()
        {
        }
    }

    public class ExceptionAssociationDoesNotExist : Exception
    {
        public ExceptionAssociationDoesNotExist()
        {
        }
    }

    public class ExceptionConditionDoesNotExist : Exception
    {
        public ExceptionConditionDoesNotExist()
        {
        }

    }

    public class ExceptionConditionHasAssociatedTransitions : Exception
    {
        public ExceptionConditionHasAssociatedTransitions()
        {
        }
    }

    public class ExceptionDuplicateActionDescription : Exception
    {
        public ExceptionDuplicateActionDescription()
        {
        }
    }

    public class ExceptionDuplicateConditionDescription : Exception
    {
        public ExceptionDuplicateConditionDescription()
        {
        }
    }

    /// <summary>
    /// Thrown by SaveProcesso when the database message begins with "100".
    /// </summary>
    public class ExceptionDuplicateProcessDescription : Exception
    {
        public ExceptionDuplicateProcessDescription()
        {
        }

    }

    public class ExceptionDuplicateStepDescription : Exception
    {
        public ExceptionDuplicateStepDescription()
        {
        }
    }

    public class ExceptionOriginStepIsFinal : Exception
    {
        public ExceptionOriginStepIsFinal()
        {
        }

    }

    /// <summary>
    /// Thrown on a "100" message by both GetPassos overloads and by GetTransitionList.
    /// </summary>
    public class ExceptionProcessDoesNotExist : Exception
    {
        public ExceptionProcessDoesNotExist()
        {
        }
    }

    public class ExceptionProcessMustHaveOneInitialStep : Exception
    {
        public ExceptionProcessMustHaveOneInitialStep()
        {
        }
    }

    public class ExceptionProcessoHasPedidos : Exception
    {
        public ExceptionProcessoHasPedidos()
        {
        }
    }

    public class ExceptionStepDoesNotBelongToProcess : Exception
    {
        public ExceptionStepDoesNotBelongToProcess()
        {
        }

    }

    /// <summary>
    /// Thrown on a "100" message by DeletePasso, SaveTransicao and both DeleteTransicao overloads,
    /// so its cause depends on which call raised it.
    /// </summary>
    public class ExceptionStepDoesNotExist : Exception
    {
        public ExceptionStepDoesNotExist()
        {
        }

    }

    public class ExceptionStepHasAssociatedTransitions : Exception
    {
        public ExceptionStepHasAssociatedTransitions()
        {
        }

    }

    public class ExceptionStepHasPedidos : Exception
    {
        public ExceptionStepHasPedidos()
        {
        }
    }

    public class ExceptionStepIsInitial : Exception
    {
        public ExceptionStepIsInitial()
        {
        }
    }

    /// <summary>
    /// Declared internal, unlike the others, so code outside this assembly can catch it only as
    /// Exception and not by its own type.
    /// </summary>
    internal class ExceptionTransitionAlreadyExist : Exception
    {
        public ExceptionTransitionAlreadyExist()
        {
        }

    }

    public class ExceptionTransitionDoesNotExist : Exception
    {
        public ExceptionTransitionDoesNotExist()
        {
        }
    }
}

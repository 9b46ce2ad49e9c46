/*
 * Base for chained package validators: each one runs its inner validator first and runs its own
 * InternalValidate only when that chain reported no errors.
 */
using Quadato.IxmeZo.EDPCloud.Model;

namespace Quadato.IxmeZo.EDPCloud.Validators
{
    abstract class AbstractPackageValidator
    {
        protected readonly AbstractPackageValidator _validator;
        /// <summary>
        /// Created once per instance; subclasses add errors here and return it.
        /// </summary>
        protected Result _result;
        protected abstract Result InternalValidate(IPackage package);
        protected AbstractPackageValidator(AbstractPackageValidator validator)
        {
            _validator = validator;
            _result = new Result();
        }

        protected internal Result Validate(IPackage package)
        {
            // The innermost validator has none, and the resulting null is ignored by
            // AddOperationResult.
            var innerResult = _validator?.Validate(package);
            _result.AddOperationResult(innerResult);
            if (_result.IsNotValid)
            {
                return _result;
            }

            return InternalValidate(package);
        }
    }
}
